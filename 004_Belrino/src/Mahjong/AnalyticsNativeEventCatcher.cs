/*
 * Waits for the menu scene, then asks an Android Java handler for a pending notification as JSON.
 * It forwards that notification to the data framework's analytics dispatcher, marked either as a
 * launch or as a return to the foreground. Start runs the launch check once; after hasStarted is
 * set, each regained focus repeats the check as a foreground return. It also logs low-memory
 * warnings and unloads unused assets.
 */
using LitJson;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belrino.Mahjong
{
    /// <summary>
    /// This is the bridge between native BroadcastReceivers (Android) / Notification Handlers (iOS) and the mean game code.
    /// </summary>
    public class AnalyticsNativeEventCatcher : MonoBehaviour
    {
        /// <summary>
        /// Stays false until the launch check in Start has run, so focus events before that are
        /// ignored and a notification that opened the app is handled only as a launch.
        /// </summary>
        private bool hasStarted = false;

        private void Awake()
        {
            Logger.Start();
            // Removing first keeps this instance's handler from being subscribed twice.
            Application.lowMemory -= ReceivedMemoryWarning;
            Application.lowMemory += ReceivedMemoryWarning;
        }

        private IEnumerator Start()
        {
            // NOTE: we need to wait until the MenuScene is loaded in order to query the DataFramework to add analytic data. If we don't wait, 
            // things can break.
            Scene menuScene = default(Scene);
            while (!menuScene.isLoaded)
            {
                menuScene = SceneManager.GetSceneByName("MenuScene");
                // Polls once per fixed update until the scene reports that it is loaded.
                yield return new WaitForFixedUpdate();
            }

            CheckForAndroidNotification(true);

            hasStarted = true;
        }

        private void CheckForAndroidNotification(bool isOnLaunch)
        {
            using (AndroidJavaClass notificationHandler = new AndroidJavaClass("com.melvolor.mahjongcity.NotificationHandler"))
            {
                // An empty or null string means no notification is pending.
                string notificationString = notificationHandler.CallStatic<string>("getNotificationJsonString");

                if (!string.IsNullOrEmpty(notificationString))
                {
                    if (isOnLaunch)
                    {
                        StartedFromNotification(notificationString);
                    }
                    else
                    {
                        EnteredForegroundFromNotification(notificationString);
                    }
                }
            }
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus && hasStarted)
            {
                CheckForAndroidNotification(false);
            }
        }

        private void ReceivedMemoryWarning()
        {
            Logger.Log(Logger.LogCode.SystemLowMemoryWarning, string.Empty, string.Empty);
            Resources.UnloadUnusedAssets();
        }

        #region Notification Handlers

        public void StartedFromNotification(string notificationString)
        {
            HandleReceivedNotification(notificationString, true);
        }

        public void EnteredForegroundFromNotification(string notificationString)
        {
            HandleReceivedNotification(notificationString, false);
        }

        /// <summary>
        /// Parsing and dispatch errors are caught and logged as warnings, so a malformed JSON
        /// string drops that notification without stopping the caller.
        /// </summary>
        private static void HandleReceivedNotification(string notificationString, bool isOnLaunch)
        {
            try
            {
                AnalyticsNotificationWrapper analyticsNotification = JsonMapper.ToObject<AnalyticsNotificationWrapper>(notificationString);
                analyticsNotification.isOnLaunch = isOnLaunch;
                DataFramework.Instance.AnalyticsDataDispatcher.AddNotification(analyticsNotification);
            }
            catch (System.Exception e)
            {
                Debug.LogWarning(e.ToString());
            }
        }

        #endregion
    }
}
