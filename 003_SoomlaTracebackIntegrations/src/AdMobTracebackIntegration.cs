/*
 * Describes the AdMob integration to the native traceback base class by overriding its name,
 * display name, version and dependency-path methods, and keeps one lazily created instance.
 */
using UnityEngine;


namespace Soomla.Traceback.Integrations {
	public class AdMobTracebackIntegration : NativeTracebackIntegration {
		private const string TAG = "SoomlaTraceback AdMobIntegration";

		private static AdMobTracebackIntegration instance = null;
		private AdMobTracebackIntegration() {}
		
		/// <summary>
		/// Builds the instance on first read and returns that same object afterwards; the private
		/// constructor stops other code from creating more.
		/// </summary>
		private static AdMobTracebackIntegration Instance {
			get {
				if(instance == null) {
					instance = new AdMobTracebackIntegration();
				}
				return instance;
			}
		}
		
		public override string GetIntegrationName () {
			return "admob";
		}
		public override string GetIntegrationDisplayName () {
			return "AdMob";
		}
		public override string GetIntegrationVersion () {
			return "2.2.9";
		}
		
		/// <summary>
		/// Lists the iOS static library first, then the Android jar.
		/// </summary>
		public override string[] GetDependencies() {
			return new string[]{"Plugins/iOS/SoomlaTraceback/libAdMobTracebackIntegration.a",
				"Plugins/Android/SoomlaTraceback/libs/AdMobTracebackIntegration.jar"};
		}
		
		public override string GetiOSClassName() {
			return "";
		}
		
		public override string GetAndroidClassName() {
			return "";
		}
	}
}
