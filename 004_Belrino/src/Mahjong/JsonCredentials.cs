using LitJson;

using System.Collections.Generic;
using System.Reflection;

using UnityEngine;
using UnityEngine.Assertions;


namespace Belrino.Mahjong
{
    /// <summary>
    /// Reads credentials from json file.
    /// </summary>
    public class JsonCredentials
    {
        /// <summary>
        /// Every private field here must have a matching CredentialKey in the JSON, compared
        /// case-insensitively with the field name. Otherwise CreateFromJson throws
        /// KeyNotFoundException. Adding a field therefore requires a new JSON entry.
        /// </summary>
        private string admobUseTestAds = string.Empty;
        private string cognitoIdentityPoolId = string.Empty;
        private string facebookAppId = string.Empty;
        private string facebookClientToken = string.Empty;
        private string unityProjectId = string.Empty;
        private string unityIOSGameId = string.Empty;
        private string unityAndroidGameId = string.Empty;
        private string mobileAnalyticsAppID = string.Empty;
        private string googleConsoleProjectNumber = string.Empty;
        private string appsFlyerDevKey = string.Empty;
        private string deploymentStage = string.Empty;
        private string googlePlayPublicKey = string.Empty;
        private string s3BucketGameParametersDomainName = string.Empty;

        /// <summary>
        /// Gets cognito identity pool Id.
        /// </summary>
        public string CognitoIdentityPoolId
        {
            get { return cognitoIdentityPoolId; }
        }
        /// <summary>
        /// Gets mobile analytics app Id.
        /// </summary>
        public string MobileAnalyticsAppID
        {
            get { return mobileAnalyticsAppID; }
        }

        /// <summary>
        /// Gets facebook app Id.
        /// </summary>
        public string FacebookAppId
        {
            get { return facebookAppId; }
        }

        /// <summary>
        /// Gets facebook client token.
        /// </summary>
        public string FacebookClientToken
        {
            get { return facebookClientToken; }
        }

        /// <summary>
        /// Gets if test ads should be used.
        /// </summary>
        public string AdmobUseTestAds
        {
            get { return admobUseTestAds; }
        }

        /// <summary>
        /// Gets unity project id.
        /// </summary>
        public string UnityProjectId
        {
            get { return unityProjectId; }
        }

        /// <summary>
        /// Gets unity iOS game id.
        /// </summary>
        public string UnityIOSGameId
        {
            get { return unityIOSGameId; }
        }

        /// <summary>
        /// Gets unity android game Id.
        /// </summary>
        public string UnityAndroidGameId
        {
            get { return unityAndroidGameId; }
        }

        /// <summary>
        /// Gets google console project number.
        /// </summary>
        public string GoogleConsoleProjectNumber
        {
            get { return googleConsoleProjectNumber; }
        }

        /// <summary>
        /// Gets AppsFlyer developer key.
        /// </summary>
        public string AppsFlyerDevKey
        {
            get { return appsFlyerDevKey; }
        }

        /// <summary>
        /// Gets deployment stage.
        /// </summary>
        public string DeploymentStage
        {
            get { return deploymentStage; }
        }

        /// <summary>
        /// Gets Google Play public key.
        /// </summary>
        public string GooglePlayPublicKey
        {
            get { return googlePlayPublicKey; }
        }

        /// <summary>
        /// Gets S3 bucket game parameters domain name.
        /// </summary>
        public string S3BucketGameParametersDomainName
        {
            get { return s3BucketGameParametersDomainName; }
        }

        /// <summary>
        /// Only checked in play mode, and only when Unity assertions are enabled. An empty value
        /// passes silently elsewhere.
        /// </summary>
        private void CheckValidation()
        {
            if (Application.isPlaying)
            {
                Assert.IsFalse(string.IsNullOrEmpty(cognitoIdentityPoolId), "string.IsNullOrEmpty(cognitoIdentityPoolId)");
                Assert.IsFalse(string.IsNullOrEmpty(facebookAppId), "string.IsNullOrEmpty(facebookAppId)");
                Assert.IsFalse(string.IsNullOrEmpty(facebookClientToken), "string.IsNullOrEmpty(facebookClientToken)");
                Assert.IsFalse(string.IsNullOrEmpty(admobUseTestAds), "string.IsNullOrEmpty(admobTestAds)");
                Assert.IsFalse(string.IsNullOrEmpty(unityProjectId), "string.IsNullOrEmpty(unityProjectId)");
                Assert.IsFalse(string.IsNullOrEmpty(unityIOSGameId), "string.IsNullOrEmpty(unityIOSGameId)");
                Assert.IsFalse(string.IsNullOrEmpty(unityAndroidGameId), "string.IsNullOrEmpty(unityAndroidGameId)");
                Assert.IsFalse(string.IsNullOrEmpty(googleConsoleProjectNumber), "string.IsNullOrEmpty(googleConsoleProjectNumber)");
                Assert.IsFalse(string.IsNullOrEmpty(appsFlyerDevKey), "string.IsNullOrEmpty(appsFlyerDevKey)");
                Assert.IsFalse(string.IsNullOrEmpty(mobileAnalyticsAppID), "string.IsNullOrEmpty(mobileAnalyticsAppID)");
                Assert.IsFalse(string.IsNullOrEmpty(deploymentStage), "string.IsNullOrEmpty(deploymentStage)");
                Assert.IsFalse(string.IsNullOrEmpty(googlePlayPublicKey), "string.IsNullOrEmpty(googlePlayPublicKey)");
                Assert.IsFalse(string.IsNullOrEmpty(s3BucketGameParametersDomainName), "string.IsNullOrEmpty(s3BucketGameParametersDomainName)");
            }
        }

        /// <summary>
        /// Parses credentials from json data.
        /// </summary>
        /// <param name="data">Json credentials data.</param>
        /// <returns>Json credentials object.</returns>
        /// <exception cref="KeyNotFoundException">If key on 
        /// credentials file was not found.</exception>
        public static JsonCredentials CreateFromJson(JsonData data)
        {
            // Expects {"Credentials": [{"CredentialKey": ..., "CredentialValue": ...}, ...]}.
            // LitJson throws if the "Credentials" key is absent, before the assert below is
            // reached.
            JsonData credential = data["Credentials"];

            Assert.IsTrue(credential != null, "credential != null");
            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            for (int index = 0; index < credential.Count; index++)
            {
                // Keys are lowercased so that "FacebookAppId" in the file matches the field
                // facebookAppId. If two entries differ only in case, the later one wins.
                string key = credential[index]["CredentialKey"].ToString().ToLower();

                // Values are taken through ToString, so a number or boolean in the file arrives as
                // its text, for example true becomes "True".
                dictionary[key] = credential[index]["CredentialValue"].ToString();
            }

            JsonCredentials cred = new JsonCredentials();

            // Uses reflection over private fields, so renaming a field changes the JSON key it
            // expects. JSON entries with no matching field are ignored.
            FieldInfo[] fieldInfos = cred.GetType().GetFields(BindingFlags.NonPublic |
                 BindingFlags.Instance);

            // fills fields with the values of matching credential keys
            try
            {
                foreach (var fieldInfo in fieldInfos)
                {
                    // Fields are filled in declaration order. The first field with no matching key
                    // aborts the whole parse, and no partial object is returned.
                    fieldInfo.SetValue(cred, dictionary[fieldInfo.Name.ToLower()]);
                }
            }
            catch (KeyNotFoundException e)
            {
                // throwing exception to outside
                throw e;
            }

            // Runs after all fields are set, so an empty value in the file reaches this point and
            // is reported here rather than during parsing.
            cred.CheckValidation();
            return cred;
        }
    }
}
