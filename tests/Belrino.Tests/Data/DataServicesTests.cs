using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Amazon.Lambda;
using Amazon.Lambda.Model;
using Amazon.MobileAnalytics.MobileAnalyticsManager;
using Belrino.Mahjong;
using Belrino.Mahjong.AnalyticsDataDispatching;
using Facebook.Unity;
using Firebase.Analytics;
using LitJson;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.AndroidPlugins;
using Xunit;

namespace Belrino.Tests.Data
{
    [Collection("Engine")]
    public class DataServicesTests : IDisposable
    {
        public void Dispose()
        {
            DataFrameworkSetup.Stop();
        }

        /// <summary>
        /// Skips the first count recorded events, which are those from start-up, and returns the
        /// types of the rest. For example, with 4 recorded before the test and 2 since, it yields
        /// those 2. Every recorded event must be a CustomEvent, or the cast throws.
        /// </summary>
        private static List<string> RecordedSince(int count)
        {
            return DataFramework.Instance.AnalyticsDataDispatcher.MobileAnalyticsManager.RecordedEvents
                .Skip(count).Select(e => ((CustomEvent)e).EventType).ToList();
        }

        [Fact]
        public void EventsReachEverySdkAndCachedOnesWaitForAnErrorLog()
        {
            DataFrameworkSetup.Start();
            var analytics = DataFramework.Instance.AnalyticsDataDispatcher;
            // This count marks where this test's own events begin.
            int recorded = analytics.MobileAnalyticsManager.RecordedEvents.Count;
            AppsFlyer.StandInEvents.Clear();
            FirebaseAnalytics.StandInEvents.Clear();
            FB.StandInAppEvents.Clear();

            analytics.FireLevelStarted(new AnalyticsLevelData { AbsoluteLevelNumber = 3 });
            analytics.FireUITouched(new AnalyticsUserInputData { UserInputAction = "OnPointerClick" });

            Assert.Contains(AppsFlyer.StandInEvents, e => e.Key == "level_started");
            Assert.Contains(FirebaseAnalytics.StandInEvents, e => e.Key == "level_start");
            Assert.Contains(FB.StandInAppEvents, e => e.Name == "LevelStarted");
            // Only the level start reached the analytics manager at once; the touch has not been
            // recorded yet.
            Assert.Equal(new[] { "LevelStarted" }, RecordedSince(recorded));

            Debug.LogError("broken");

            // The touch waited in the general cache until the error log flushed it.
            var events = RecordedSince(recorded);
            // The last two events are the flushed touch and then the log of the error itself, in
            // that order.
            Assert.Equal(new[] { "UITouched", "Log" }, events.Skip(events.Count - 2));
            // The touch is recorded exactly once, so the flush does not duplicate it.
            Assert.Single(events, "UITouched");
        }

        [Fact]
        public void QueuedOnlineLogsAreSentToTheServer()
        {
            JsonData sent = null;
            // The handler is registered in beforeStart so that it is in place before the hub is
            // built and first stepped. If no call reaches it, sent stays null and the assertion
            // below throws.
            DataFrameworkSetup.Start(beforeStart: p => AmazonLambdaClient.RegisterHandler(DataFrameworkSetup.OnlineLoggerArn, r =>
            {
                sent = JsonMapper.ToObject(r.Payload);
                return new InvokeResponse { Payload = new MemoryStream(Encoding.UTF8.GetBytes("{}")) };
            }));
            // Set after Start, on the configuration that Start loaded from the prefs cache.
            DataFramework.Instance.GameConfig.GameConfiguration.useOnlineLogger = true;

            DataFramework.Instance.OnlineLogger.EnqueueLog(new InvalidOperationException("lost"));
            // One step lets the queued log be sent to the handler.
            Engine.Step();

            Assert.Equal("lost", sent["log"]["message"].ToString());
        }

        [Fact]
        public void LocalNotificationsAreScheduledWhenFocusIsLostAndCancelledOnFocus()
        {
            // The configuration is put in PlayerPrefs before start, so the hub reads one reminder
            // due one day (1.00:00:00) after focus is lost.
            DataFrameworkSetup.Start(beforeStart: p => PlayerPrefs.SetString("LocalNotificationConfiguration",
                "{\"reminders\":[{\"titleLocId\":\"ln_title\",\"messageLocId\":\"ln_message\",\"sendAfter\":{\"time\":\"1.00:00:00\"}}]}"));
            NotificationScheduler.Scheduled.Clear();

            Engine.Focus(false);

            var notification = Assert.Single(NotificationScheduler.Scheduled);
            Assert.Equal("ln_title", notification.Title);
            var fireDate = DateTimeOffset.FromUnixTimeMilliseconds(notification.When).UtcDateTime;
            // When is in Unix milliseconds. The window from 23.9 to 24.1 hours allows for time
            // passing between scheduling and this check.
            Assert.InRange((fireDate - DateTime.UtcNow).TotalHours, 23.9, 24.1);

            Engine.Focus(true);

            Assert.Empty(NotificationScheduler.Scheduled);
        }

        [Fact]
        public void NetworkReachabilityChangesAreReported()
        {
            DataFrameworkSetup.Start();
            var checker = DataFramework.Instance.NetworkReachabilityChecker;
            NetworkReachabilityChangedEventArgs reported = null;
            checker.NetworkReachabilityChanged += (s, e) => reported = e;

            Application.internetReachability = NetworkReachability.NotReachable;
            // Only after the engine advances does the checker notice the change; this test
            // advances 11 seconds in one step.
            Engine.Step(11f);

            Assert.Equal(NetworkReachability.NotReachable, reported.NetworkReachability);
            Assert.Equal(NetworkReachability.NotReachable, checker.LastState);
        }
    }
}
