/*
 * Describes the Unity Ads integration for the traceback native layer by overriding the base
 * integration's members to report a fixed identifier, display name, version string and the native
 * iOS and Android library paths.
 */
using System;

namespace Soomla.Traceback.Integrations
{
    public class UnityAdsTracebackIntegration : NativeTracebackIntegration
    {
        private const string TAG = "SoomlaTraceback UnityAdsIntegration";

        private static UnityAdsTracebackIntegration instance;

        private UnityAdsTracebackIntegration() { }

        /// <summary>
        /// Builds the single instance on the first read and returns that same object afterward; the
        /// private constructor leaves this getter as the only creator.
        /// </summary>
        private static UnityAdsTracebackIntegration Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UnityAdsTracebackIntegration();
                }
                return instance;
            }
        }

        public override String GetIntegrationName() { return "unityads"; }
        public override String GetIntegrationDisplayName() { return "UnityAds"; }
        public override String GetIntegrationVersion() { return "3.2.5"; }

        /// <summary>
        /// Builds a new array on each call, holding the iOS static library path and the Android jar
        /// path.
        /// </summary>
        public override String[] GetDependencies()
        {
            return new string[]
            {
                "Plugins/iOS/SoomlaTraceback/libUnityAdsTracebackIntegration.a",
                "Plugins/Android/SoomlaTraceback/libs/UnityAdsTracebackIntegration.jar"
            };
        }

        public override string GetiOSClassName() { return ""; }
        public override string GetAndroidClassName() { return ""; }
    }
}
