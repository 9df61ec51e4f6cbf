// Stand-in for Facebook.Unity.FB (+ HttpMethod, AppEventName, the delegates): no Facebook here; it answers as tests set it and records app events.
using System;
using System.Collections.Generic;
using StandIns;
using UnityEngine.StandIn;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public static class AppEventName
    {
        public const string AchievedLevel = "fb_mobile_level_achieved";
        public const string Purchased = "fb_mobile_purchase";
    }

    /// <summary>What the stand-in's login answers (FB.StandInLogin); null means the player cancels.</summary>
    public sealed class StandInLoginAnswer
    {
        public string UserId { get; private set; }
        public string Error { get; private set; }

        /// <summary>The login succeeds as this Facebook user.</summary>
        public static StandInLoginAnswer User(string userId) { return new StandInLoginAnswer { UserId = userId }; }

        /// <summary>The login fails with this error.</summary>
        public static StandInLoginAnswer Failed(string error) { return new StandInLoginAnswer { Error = error }; }
    }

    /// <summary>An app event or purchase the game logged.</summary>
    public sealed class StandInAppEvent
    {
        public string Name;
        public float? ValueToSum;
        public string Currency;
        public Dictionary<string, object> Parameters;
    }

    /// <summary>Starts logged out. Init, login, Graph calls and app requests answer on the next frame;
    /// the dialogs Facebook would show have no player here.</summary>
    public static class FB
    {
        /// <summary>Test switch: what the next login answers. Null (the default): the login is cancelled.</summary>
        public static StandInLoginAnswer StandInLogin;

        /// <summary>Test data: Graph answers (JSON) by query, exactly as the game passes it to API; served
        /// only while logged in. A query not in here answers with an error.</summary>
        public static readonly Dictionary<string, string> StandInGraph = new Dictionary<string, string>();

        /// <summary>Recorded: app events (LogAppEvent, LogPurchase).</summary>
        public static readonly List<StandInAppEvent> StandInAppEvents = new List<StandInAppEvent>();

        static int requestCount;

        /// <summary>A reset engine is a fresh process: not initialized, logged out, the test switches at their defaults.</summary>
        static FB()
        {
            Engine.Resetting += () =>
            {
                IsInitialized = false;
                AccessToken.CurrentAccessToken = null;
                StandInLogin = null;
                StandInGraph.Clear();
            };
        }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.ExpirationTime > DateTime.UtcNow; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            NextFrame.Run(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null) onInitComplete();
            });
        }

        #region Login

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>A second login of the same user adds the new permissions to those already granted.</summary>
        static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var answer = StandInLogin;
            NextFrame.Run(() =>
            {
                StandInResult result;
                if (answer == null)
                {
                    result = StandInResult.Cancel();
                }
                else if (answer.Error != null)
                {
                    result = StandInResult.Failed(answer.Error);
                }
                else
                {
                    var granted = new List<string>();
                    var current = AccessToken.CurrentAccessToken;
                    if (IsLoggedIn && current.UserId == answer.UserId) granted.AddRange(current.Permissions);
                    if (permissions != null) foreach (var p in permissions) if (!granted.Contains(p)) granted.Add(p);
                    AccessToken.CurrentAccessToken = new AccessToken(Guid.NewGuid().ToString("N"), answer.UserId, DateTime.UtcNow.AddDays(60), granted);
                    result = StandInResult.Login(AccessToken.CurrentAccessToken);
                }
                if (callback != null) callback(result);
            });
        }

        #endregion

        #region Graph and requests

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            string json;
            StandInResult result = !IsLoggedIn ? StandInResult.Failed("Not logged in")
                : StandInGraph.TryGetValue(query, out json) ? StandInResult.Graph(json)
                : StandInResult.Failed("No answer for " + query);
            NextFrame.Run(() => { if (callback != null) callback(result); });
        }

        /// <summary>Sent to the given friends; without a list Facebook's friend picker would ask the
        /// player, and with no one at it the request is cancelled.</summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            var recipients = to != null ? new List<string>(to) : null;
            StandInResult result = !IsLoggedIn ? StandInResult.Failed("Not logged in")
                : recipients == null || recipients.Count == 0 ? StandInResult.Cancel()
                : StandInResult.Request("request" + (++requestCount), recipients);
            NextFrame.Run(() => { if (callback != null) callback(result); });
        }

        #endregion

        #region App events

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            StandInAppEvents.Add(new StandInAppEvent { Name = logEvent, ValueToSum = valueToSum, Parameters = parameters });
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            StandInAppEvents.Add(new StandInAppEvent { Name = AppEventName.Purchased, ValueToSum = logPurchase, Currency = currency, Parameters = parameters });
        }

        #endregion
    }
}
