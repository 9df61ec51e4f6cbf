using System.Linq;
using Amazon.CognitoIdentity;
using Firebase.Analytics;

namespace Belrino.Mahjong.AnalyticsDataDispatching
{
    /// <summary>
    /// Forwards level, purchase, tutorial and login events to Firebase Analytics, with the
    /// event's own data as parameters. The player is identified by the Cognito id once the
    /// credentials are ready.
    /// </summary>
    public class AnalyticsDataDispatcherFA
    {
        private readonly AWSCognitoCredentials awsCredentials;

        public AnalyticsDataDispatcherFA(AWSCognitoCredentials awsCredentials)
        {
            this.awsCredentials = awsCredentials;

            if (awsCredentials.CredentialsReady)
            {
                SetUserId(null);
            }
            else
            {
                awsCredentials.OnCredentialsReady += SetUserId;
            }

            RegisterOnEvents();
        }

        private static AnalyticsDataDispatcher Analytics => DataFramework.Instance.AnalyticsDataDispatcher;

        private void SetUserId(CognitoAWSCredentials credentials)
        {
            awsCredentials.OnCredentialsReady -= SetUserId;
            FirebaseAnalytics.SetUserId(awsCredentials.Credentials.GetCachedIdentityId());
        }

        private static void RegisterOnEvents()
        {
            Analytics.LevelStarted += e => LogEvent("level_start", e);
            Analytics.LevelWon += e => LogEvent("level_end", e);
            Analytics.PurchaseCurrencySucceeded += e => LogEvent("purchase", e);
            Analytics.ConsumeProductSucceeded += e => LogEvent("spend_virtual_currency", e);
            Analytics.FTUEStepReached += e => LogEvent("tutorial_step", e);
            Analytics.ThirdPartyLoginSucceeded += e => LogEvent("login", e);
        }

        /// <summary>
        /// Unset values are left out; numbers are sent as numbers, everything else as text.
        /// </summary>
        private static void LogEvent(string name, AnalyticsEventArgs e)
        {
            var parameters = e.EventData.DataDict
                .Where(entry => entry.Value.RawValue != null)
                .Select(entry => entry.Value.RawValue.IsNumericType()
                    ? new Parameter(entry.Key, System.Convert.ToDouble(entry.Value.RawValue))
                    : new Parameter(entry.Key, entry.Value.RawValue.ToString()))
                .ToArray();

            FirebaseAnalytics.LogEvent(name, parameters);
        }
    }
}
