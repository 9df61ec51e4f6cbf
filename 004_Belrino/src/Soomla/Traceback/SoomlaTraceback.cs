using System;
using UnityEngine;
using System.Collections.Generic;
using CielaSpike;

using Soomla;

namespace Soomla.Traceback {
	/// <summary>
	/// This class contains all of the Traceback Unity platform API.
	/// </summary>
	public class SoomlaTraceback : Soomla.Traceback.Singletons.CodeGeneratedSingleton {
		private const string TAG = "SOOMLA Traceback";
		private const bool DEBUG = false;

		protected override bool DontDestroySingleton {
			get { return true; }
		}

		protected override void InitAfterRegisteringAsSingleInstance(){
			base.InitAfterRegisteringAsSingleInstance();
		}

		/// <summary>
		/// Initializes SOOMLA's TraceBack
		/// </summary>
		/// <param name="appKey">Traceback app</param>
		/// <param name="userId">User ID</param>
		public static void Initialize(string appKey, string userId) {
			SoomlaTraceback.Initialize(appKey, userId, false);
		}

		/// <summary>
		/// Initializes SOOMLA's TraceBack
		/// </summary>
		/// <param name="appKey">Traceback app</param>
		/// <param name="userId">User ID</param>
		/// <param name="testMode">Test mode</param>
		public static void Initialize(string appKey, string userId, bool testMode) {
		
			SoomlaTraceback.GetSynchronousCodeGeneratedInstance<SoomlaTraceback>();

#if (UNITY_ANDROID)
			AndroidJNI.PushLocalFrame(100);
			using (AndroidJavaClass jniLogUtils = new AndroidJavaClass("com.soomla.traceback.LogUtils")) {
				jniLogUtils.SetStatic<bool>("logDebug", SoomlaTraceback.DEBUG);
			}
			AndroidJNI.PopLocalFrame(IntPtr.Zero);
#endif

			TracebackUtils.LogDebug (TAG, "SOOMLA/UNITY Initializing Traceback");

#if (UNITY_ANDROID)
			AndroidJNI.PushLocalFrame(100);
			using (AndroidJavaClass jniSoomlaTraceback = new AndroidJavaClass("com.soomla.traceback.unity.SoomlaTraceback")) {
				AndroidJavaClass jUPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jActivity = jUPlayer.GetStatic<AndroidJavaObject>("currentActivity");
				jniSoomlaTraceback.CallStatic("initialize", jActivity, appKey, userId, testMode);
			}
			AndroidJNI.PopLocalFrame(IntPtr.Zero);
#endif
		}

		/// <summary>
		/// Add a list of tags to the tags collection registered with the library.
		/// </summary>
		/// <param name="tags">List of tags</param>
		public static void AddTags(List<string> tags) {
#if (UNITY_ANDROID)
			AndroidJNI.PushLocalFrame(100);
			using (AndroidJavaClass jniSoomlaTraceback = new AndroidJavaClass("com.soomla.traceback.unity.SoomlaTraceback")) {
				jniSoomlaTraceback.CallStatic("addTags", jsonStringFromList(tags));
			}
			AndroidJNI.PopLocalFrame(IntPtr.Zero);
#endif			
		}
		
		/// <summary>
		/// Removes a list of tags from the tags collection registered with the library.
		/// </summary>
		/// <param name="tags">List of tags.</param>
		public static void RemoveTags(List<string> tags) {
#if (UNITY_ANDROID)
			AndroidJNI.PushLocalFrame(100);
			using (AndroidJavaClass jniSoomlaTraceback = new AndroidJavaClass("com.soomla.traceback.unity.SoomlaTraceback")) {
				jniSoomlaTraceback.CallStatic("removeTags", jsonStringFromList(tags));
			}
			AndroidJNI.PopLocalFrame(IntPtr.Zero);
#endif
		}

		/// <summary>
		/// On in app purchase.
		/// </summary>
		/// <param name="amount">Amount.</param>
		/// <param name="currency">Currency.</param>
		public static void OnInAppPurchaseCompleted(string itemId, double amount, string currency) {
#if (UNITY_ANDROID)
			AndroidJNI.PushLocalFrame(100);
			using (AndroidJavaClass jniSoomlaTraceback = new AndroidJavaClass("com.soomla.traceback.unity.SoomlaTraceback")) {
				jniSoomlaTraceback.CallStatic("onInAppPurchaseCompleted", itemId, amount, currency);
			}
			AndroidJNI.PopLocalFrame(IntPtr.Zero);
#endif
		}

		private static string jsonStringFromList(List<string> list) {
			if(list == null || list.Count == 0) {
				return string.Empty;
			}
			
			JSONObject obj = new JSONObject();
			foreach(string s in list) {
				obj.Add(s);
			}
			return obj.ToString();
		}

		private static void SendEventToHw(string eventJson) {
#if (UNITY_ANDROID)
			AndroidJNI.PushLocalFrame(100);
			using (AndroidJavaClass jniSoomlaTraceback = new AndroidJavaClass("com.soomla.traceback.unity.SoomlaTraceback")) {
				jniSoomlaTraceback.CallStatic("sendEvent", eventJson);
			}
			AndroidJNI.PopLocalFrame(IntPtr.Zero);
#endif
		}

		private static void InitNativeLibs(string initJson) {
#if (UNITY_ANDROID)
			AndroidJNI.PushLocalFrame(100);
			using (AndroidJavaClass jniSoomlaTraceback = new AndroidJavaClass("com.soomla.traceback.unity.SoomlaTraceback")) {
				jniSoomlaTraceback.CallStatic("initNative", initJson);
			}
			AndroidJNI.PopLocalFrame(IntPtr.Zero);
#endif
		}

		private static string RunNative(string runJson) {
			return RunNativeWithObject (runJson, null);
		}

		private static string RunNativeWithObject(string runJson, object param) {
			string result;
			AndroidJNI.PushLocalFrame(100);
			using (AndroidJavaClass jniSoomlaTraceback = new AndroidJavaClass("com.soomla.traceback.unity.SoomlaTraceback")) {
				if(param != null) {
					result = jniSoomlaTraceback.CallStatic<string>("runNative", runJson, param);
                } else {
					result = jniSoomlaTraceback.CallStatic<string>("runNative", runJson);
				}
			}
			AndroidJNI.PopLocalFrame(IntPtr.Zero);
			 return result;
		}
	}
}
