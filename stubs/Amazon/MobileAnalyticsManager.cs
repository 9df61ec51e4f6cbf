// Stand-in for the AWS SDK's Amazon.MobileAnalytics.MobileAnalyticsManager: one manager per app id that keeps the
// recorded events in a list (nothing is delivered) and runs the session: a session paused longer than the configured
// timeout starts a new session (new id) on resume.
using System;
using System.Collections.Generic;
using Amazon.MobileAnalytics.MobileAnalyticsManager.Internal;
using Amazon.Runtime;

namespace Amazon.MobileAnalytics.MobileAnalyticsManager
{
    public class MobileAnalyticsManager
    {
        static readonly Dictionary<string, MobileAnalyticsManager> instances = new Dictionary<string, MobileAnalyticsManager>();

        readonly MobileAnalyticsManagerConfig config;
        readonly List<IEvent> recordedEvents = new List<IEvent>();
        DateTime? pausedAt;

        MobileAnalyticsManager(MobileAnalyticsManagerConfig config)
        {
            this.config = config ?? new MobileAnalyticsManagerConfig();
            Session = new Session();
        }

        /// <summary>The manager of the app id, created on first request.</summary>
        public static MobileAnalyticsManager GetOrCreateInstance(string appId, AWSCredentials credentials, RegionEndpoint regionEndpoint, MobileAnalyticsManagerConfig maConfig)
        {
            MobileAnalyticsManager manager;
            if (!instances.TryGetValue(appId, out manager))
            {
                manager = new MobileAnalyticsManager(maConfig);
                instances[appId] = manager;
            }
            return manager;
        }

        /// <summary>Raised when events cannot be delivered; the stand-in delivers nothing, so never.</summary>
        public event EventHandler<MobileAnalyticsErrorEventArgs> MobileAnalyticsErrorEvent;

        /// <summary>The current session (non-public, as the game reads it by reflection).</summary>
        Session Session { get; set; }

        /// <summary>Every event recorded, oldest first.</summary>
        public IList<IEvent> RecordedEvents { get { return recordedEvents; } }

        public void RecordEvent(IEvent theEvent)
        {
            recordedEvents.Add(theEvent);
        }

        public void PauseSession()
        {
            pausedAt = DateTime.UtcNow;
        }

        public void ResumeSession()
        {
            if (pausedAt.HasValue && (DateTime.UtcNow - pausedAt.Value).TotalSeconds > config.SessionTimeout)
            {
                Session = new Session();
            }
            pausedAt = null;
        }

        public class MobileAnalyticsManagerConfig
        {
            /// <summary>Seconds a paused session lasts before a resume starts a new one.</summary>
            public int SessionTimeout { get; set; }
            public bool AllowUseDataNetwork { get; set; }
        }

        public class MobileAnalyticsErrorEventArgs : EventArgs
        {
            public string ClassName { get; set; }
            public string ErrorMessage { get; set; }
            public Exception Exception { get; set; }
            public List<IEvent> UndeliveredEvents { get; set; }
        }
    }

    public interface IEvent
    {
        void AddAttribute(string attributeName, string attributeValue);
        void AddMetric(string metricName, double metricValue);
    }

    /// <summary>A named event with string attributes and numeric metrics; a repeated name keeps the last value.</summary>
    public class CustomEvent : IEvent
    {
        readonly Dictionary<string, string> attributes = new Dictionary<string, string>();
        readonly Dictionary<string, double> metrics = new Dictionary<string, double>();

        public CustomEvent(string eventType)
        {
            EventType = eventType;
        }

        public string EventType { get; private set; }
        public IDictionary<string, string> Attributes { get { return attributes; } }
        public IDictionary<string, double> Metrics { get { return metrics; } }

        public void AddAttribute(string attributeName, string attributeValue)
        {
            attributes[attributeName] = attributeValue;
        }

        public void AddMetric(string metricName, double metricValue)
        {
            metrics[metricName] = metricValue;
        }
    }

    /// <summary>A purchase event with its typed purchase fields.</summary>
    public class MonetizationEvent : CustomEvent
    {
        public MonetizationEvent() : base("Monetization") { }

        public string Currency { get; set; }
        public double? ItemPrice { get; set; }
        public string ItemPriceFormatted { get; set; }
        public string ProductId { get; set; }
        public double? Quantity { get; set; }
        public string Store { get; set; }
        public string TransactionId { get; set; }
    }
}

namespace Amazon.MobileAnalytics.MobileAnalyticsManager.Internal
{
    /// <summary>One analytics session, named by a locally generated id.</summary>
    public class Session
    {
        public Session()
        {
            SessionId = Guid.NewGuid().ToString();
        }

        public string SessionId { get; private set; }
    }
}
