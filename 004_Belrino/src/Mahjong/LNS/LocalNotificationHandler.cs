/*
 * Picks a platform-specific local notification service in Awake and drives it from application
 * focus changes. When the app regains focus, the handler clears the badge and cancels and clears
 * notifications. When the app loses focus, it asks every registered function for notifications and
 * schedules them. Functions are grouped by owner object, so an owner can drop all of its functions
 * at once. Start, focus events and cancel calls all dereference Service, so they rely on Awake
 * having set it. On an unsupported platform Awake throws and leaves the service null.
 */
using System.Collections.Generic;
using System.Linq;
using Belrino.Extension;
using Belrino.LNS;
using UnityEngine;
using UnityEngine.Assertions;
using Debug = UnityEngine.Debug;

namespace Belrino.Mahjong.LNS
{
    public class LocalNotificationHandler : MonoBehaviour
    {
        [SerializeField]
        private UserDataBehaviour userData;

        private LocalNotificationServiceBase notificationService;

        /// <summary>
        /// Grouped by owner object. One owner may register several functions, and duplicates are
        /// not filtered, so registering the same function twice schedules its notifications twice.
        /// </summary>
        private Dictionary<object, List<System.Func<LocalNotification[]>>> notificationFunctions = new Dictionary<object, List<System.Func<LocalNotification[]>>>();

        public LocalNotificationServiceBase Service
        {
            get { return notificationService; }
        }

        public void RegisterNotificationFuncs(object functionHolder, System.Func<LocalNotification[]> notificationFunc)
        {
            if (!notificationFunctions.ContainsKey(functionHolder))
            {
                notificationFunctions[functionHolder] = new List<System.Func<LocalNotification[]>>();
            }

            notificationFunctions[functionHolder].Add(notificationFunc);

            // If registration happens before Awake has set the service, this cancel is skipped.
            // After Awake, each registration clears whatever is pending.
            if (Service != null)
            {
                CancelAllNotifications();
            }
        }

        /// <summary>
        /// Passing an owner with nothing registered does nothing.
        /// </summary>
        public void DeregisterAllNotificationForObject(object functionHolder)
        {
            if (notificationFunctions.ContainsKey(functionHolder))
            {
                notificationFunctions.Remove(functionHolder);
            }
        }

        private void Awake()
        {
            Assert.IsTrue(userData != null, "userData != null");

            if (Application.isEditor)
            {
                notificationService = new LocalNotificationServiceEditor(userData);
            }
            else
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                        notificationService = new LocalNotificationServiceiOS(userData);
                        break;
                    case RuntimePlatform.Android:
                        notificationService = new LocalNotificationServiceAndroid(userData);
                        break;
                    case RuntimePlatform.WebGLPlayer:
                        notificationService = new LocalNotificationServiceWebGL(userData);
                        break;
                    default:
                        throw new System.NotSupportedException($"RuntimePlatform {Application.platform} is not supported!");
                }
            }
        }

        private void Start()
        {
            CancelAllNotifications();
        }

        /// <summary>
        /// Unity passes false when the app goes to the background and true when it returns.
        /// </summary>
        private void OnApplicationFocus(bool focusState)
        {
            if (focusState)
            {
                //we are in foreground
                Service.ClearBadgeNumber(); //clear badge number on focus
                CancelAllNotifications();
            }
            else
            {
                //we are in background
                ScheduleAllNotifications(); //schedule notification when send to background
            }
        }

        private void CancelAllNotifications()
        {
            Service.CancelAll();
            Service.ClearAll();
        }

        private void ScheduleAllNotifications()
        {
            // Cancelling first stops repeated background transitions from stacking duplicate
            // notifications.
            CancelAllNotifications();

            // ToList takes a snapshot of the functions before any are called, so a function that
            // registers or deregisters during the loop does not break the enumeration.
            notificationFunctions.Values.SelectMany(f => f).ToList().ForEach(f =>
            {
                var notifications = f();

                // A function that returns null or an empty array schedules nothing.
                if (!notifications.IsNullOrEmpty())
                {
                    System.Array.ForEach(notifications, Service.Schedule);
                }
            });
        }
    }
}
