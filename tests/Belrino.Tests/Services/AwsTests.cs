/*
 * Exercises the game's AWS components: Cognito credentials becoming ready, S3 downloads into local
 * files and mobile analytics events. The constructor sets up the player over the repository data
 * with a new folder, and Dispose resets the S3 local root and stops the data framework. Test
 * credentials are written into the components' private credentialsObject field by reflection
 * before the engine is stepped. Engine.Step then lets the components act on them, and callbacks or
 * recorded events are checked after each step.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Amazon.CognitoIdentity;
using Amazon.MobileAnalytics.MobileAnalyticsManager;
using Amazon.S3;
using Belrino.Mahjong;
using Belrino.Mahjong.AnalyticsDataDispatching;
using Belrino.Tests.Data;
using LitJson;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Services
{
    /// <summary>
    /// The AWS-facing classes against the AWS stand-in: Cognito credentials, S3 downloads and mobile analytics.
    /// </summary>
    [Collection("Engine")]
    public class AwsTests : IDisposable
    {
        /// <summary>
        /// Flags for the private instance fields read and set through reflection.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets its own folder.
        /// </summary>
        private readonly string folder = DataFrameworkSetup.NewFolder("aws");

        public AwsTests()
        {
            Player.Startup.Setup(DataFrameworkSetup.RepoFile("004_Belrino/Data"), folder);
        }

        public void Dispose()
        {
            // LocalRoot is static, so it is set back to null to keep later tests from reading this
            // test's S3 folder.
            AmazonS3Client.LocalRoot = null;
            DataFrameworkSetup.Stop();
        }

        /// <summary>Hands the test's own credentials in, where the hidden credentials asset would be read.</summary>
        private static void HandInCredentials(CredentialsObject credentialsObject)
        {
            // The credentials JSON is parsed with LitJson into JsonCredentials and handed in under
            // the name credentials.
            DataFrameworkSetup.HandIn(credentialsObject, "credentials", JsonCredentials.CreateFromJson(JsonMapper.ToObject(DataFrameworkSetup.CredentialsJson())));
        }

        private static AWSCognitoCredentials BuildCredentials()
        {
            var awsCredentials = Engine.BuildRoot(typeof(AWSCognitoCredentials)).GetComponent<AWSCognitoCredentials>();
            // The object filled is the component's own private credentialsObject, so the component
            // reads the handed-in credentials.
            HandInCredentials((CredentialsObject)typeof(AWSCognitoCredentials).GetField("credentialsObject", Private).GetValue(awsCredentials));
            return awsCredentials;
        }

        [Fact]
        public void CredentialsGetAnIdentityAndBecomeReady()
        {
            var awsCredentials = BuildCredentials();
            CognitoAWSCredentials readyWith = null;
            awsCredentials.OnCredentialsReady += credentials => readyWith = credentials;

            // One engine step is enough for the identity to be fetched and the ready event to be
            // raised.
            Engine.Step();

            Assert.True(awsCredentials.CredentialsReady);
            // The event passes the same credentials object that the component exposes.
            Assert.Same(awsCredentials.Credentials, readyWith);
            Assert.False(string.IsNullOrEmpty(awsCredentials.Credentials.GetCachedIdentityId()));
        }

        [Fact]
        public void DownloadFileReplacesAStaleCopyAndReportsAMissingObject()
        {
            var awsCredentials = BuildCredentials();
            var s3 = Engine.BuildRoot(typeof(AWSCognitoS3)).GetComponent<AWSCognitoS3>();
            // The S3 component is given the credentials through its private field, then stepped
            // once.
            typeof(AWSCognitoS3).GetField("awsCredentials", Private).SetValue(s3, awsCredentials);
            Engine.Step();
            AmazonS3Client.LocalRoot = Path.Combine(folder, "s3");
            // Objects are served from files under LocalRoot, one folder per bucket, so en.csv here
            // is the object under that key.
            string bucket = Path.Combine(AmazonS3Client.LocalRoot, AWSCognitoS3.LocalizationBucket);
            Directory.CreateDirectory(bucket);
            File.WriteAllText(Path.Combine(bucket, "en.csv"), "key,English\nhello,Hello");
            string downloadTo = Path.Combine(folder, "en.csv");
            // The destination already holds stale text, so the later check shows that a download
            // overwrites an existing copy.
            File.WriteAllText(downloadTo, "stale");
            string downloaded = null;
            Exception failure = null;

            // The success callback receives the destination path, and the failure callback records
            // any exception.
            s3.DownloadFile(AWSCognitoS3.LocalizationBucket, "en.csv", downloadTo, path => downloaded = path, e => failure = e);
            Engine.Step();

            Assert.Equal(downloadTo, downloaded);
            Assert.Equal("key,English\nhello,Hello", File.ReadAllText(downloadTo));
            Assert.Null(failure);

            // fr.csv has no file in the bucket. No success callback is passed, the failure
            // callback gets an AmazonS3Exception, and no local file is created.
            s3.DownloadFile(AWSCognitoS3.LocalizationBucket, "fr.csv", Path.Combine(folder, "fr.csv"), null, e => failure = e);
            Engine.Step();

            Assert.IsType<AmazonS3Exception>(failure);
            Assert.False(File.Exists(Path.Combine(folder, "fr.csv")));
        }

        [Fact]
        public void AnalyticsEventsAreRecordedWithTheirDataUnlessFiltered()
        {
            // The configuration cached by an earlier run of this version.
            PlayerPrefs.SetString("gameVersion", Application.version);
            var framework = DataFramework.Instance;
            // The framework's own credentials object receives the test credentials before the step
            // that sets analytics going.
            HandInCredentials(framework.CredentialsObject);
            Engine.Step();
            var analytics = framework.AnalyticsDataDispatcher;
            // RecordedEvents holds the events sent to the manager, with the newest last, so Last()
            // is the event just fired.
            var recorded = analytics.MobileAnalyticsManager.RecordedEvents;

            // A focus value of false is recorded as the string attribute False, and the event also
            // carries a heartAmount metric.
            analytics.FireApplicationFocused(new AnalyticsFocusData { Focus = false });

            var focus = (CustomEvent)recorded.Last();
            Assert.Equal("ApplicationFocus", focus.EventType);
            Assert.Equal("False", focus.Attributes["focus"]);
            Assert.True(focus.Metrics.ContainsKey("heartAmount"));

            // Adding the event type to the configuration's filtered list makes the next
            // ApplicationFocus event go unrecorded, so the count stays the same.
            framework.GameConfig.GameConfiguration.filteredMobileAnalyticEvents.Add("ApplicationFocus");
            int count = recorded.Count;
            analytics.FireApplicationFocused(new AnalyticsFocusData { Focus = true });

            Assert.Equal(count, recorded.Count);
        }
    }
}
