using System;
using UnityEngine;

namespace Soomla.Traceback.Integrations
{
    public class AdColonyTracebackIntegration : NativeTracebackIntegration
    {
        private const string TAG = "SoomlaTraceback AdColonyIntegration";

        /************ Singleton ************/
        private static AdColonyTracebackIntegration instance;

        private AdColonyTracebackIntegration()
        {
        }

        /// <summary>
        /// Lazily created on first access and not thread-safe; Unity editor code runs on the main
        /// thread, so only one instance is ever made there.
        /// </summary>
        private static AdColonyTracebackIntegration Instance
        {
            get {
                if(instance == null) {
                    instance = new AdColonyTracebackIntegration();
                }
                
                return instance;
            }
        }

        /// <summary>
        /// Gets the name of the integration.
        /// </summary>
        /// <returns>The integration name.</returns>
        public override string GetIntegrationName() 
        {
            // This key identifies the integration to the SDK and must stay lowercase and stable
            // across releases.
            return "adcolony";
        }

        /// <summary>
        /// Gets the display name of the object.
        /// </summary>
        /// <returns>The display name.</returns>
        public override string GetIntegrationDisplayName() 
        {
            return "AdColony";
        }

        /// <summary>
        /// Gets the integration version.
        /// </summary>
        /// <returns>The integration version.</returns>
        public override string GetIntegrationVersion()
        {
            return "3.2.4";
        }

        /// <summary>
        /// Gets the dependencies.
        /// </summary>
        /// <returns>The dependencies.</returns>
        public override string[] GetDependencies() 
        {
            // Both paths are relative to the Assets folder; the iOS static library and the Android
            // jar must sit at exactly these locations or the dependency check for this integration
            // fails to find them.
            return new String[]{
                "Plugins/iOS/SoomlaTraceback/libAdColonyTracebackIntegration.a",
                "Plugins/Android/SoomlaTraceback/libs/AdColonyTracebackIntegration.jar"
            };
        }

        /// <summary>
        /// Gets the native MethodCallback class name (with the full namespace) for iOS.
        /// </summary>
        /// <returns>The native MethodCallback class name.</returns>
        public override string GetiOSClassName() 
        {
            // An empty string means no native callback class is registered on iOS for this
            // integration.
            return ""; 
        }

        /// <summary>
        /// Gets the native MethodCallback class name (with the full namespace) for android.
        /// </summary>
        /// <returns>The native MethodCallback class name.</returns>
        public override string GetAndroidClassName() 
        {
            return "";
        }
    }
}
