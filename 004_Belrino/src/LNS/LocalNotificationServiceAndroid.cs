/*
 * Schedules and cancels Android local notifications by calling static methods on a native Java
 * scheduler class, and keeps its own list of what it scheduled. Each LocalNotification becomes a
 * record of UTF-8 title bytes, message bytes and fire time in Unix milliseconds. Cancelling builds
 * a record the same way, so it matches only a notification with the same title, message and time.
 * After every schedule or cancel, the list is saved as JSON in PlayerPrefs. On construction, any
 * saved list is loaded and every entry in it is cancelled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LitJson;
using Belrino.Extension;
using Belrino.Mahjong;
using UnityEngine;

namespace Belrino.LNS
{
    public class LocalNotificationServiceAndroid : LocalNotificationServiceBase
    {
        public LocalNotificationServiceAndroid(UserDataBehaviour userData) : base(userData)
        {
            if (PlayerPrefs.HasKey(PrefsKey))
            {
                // Restores the records saved by an earlier run, so that the CancelAll below can
                // reach notifications that may still be pending in the native scheduler.
                ScheduledAndroidLocalNotifications = JsonMapper.ToObject<List<AndroidLocalNotification>>(PlayerPrefs.GetString(PrefsKey));

                CancelAll();
            }
        }

        const string PrefsKey = "LocalNotificationServiceAndroid";

        /// <summary>
        /// Value record passed to the native calls and stored in the list; List.Remove in Cancel
        /// depends on this Equals to find the stored entry.
        /// </summary>
        class AndroidLocalNotification : System.IEquatable<AndroidLocalNotification>
        {
            public byte[] title;
            public byte[] message;
            public long when;

            public bool Equals(AndroidLocalNotification other)
            {
                if (other == null) return false;

                return (
                    BytesEqual(title, other.title) &&
                    BytesEqual(message, other.message) &&
                    object.Equals(when, other.when)
                );
            }

            static bool BytesEqual(byte[] first, byte[] second)
            {
                // Two nulls count as equal; a null and an array do not.
                if (first == null || second == null) return first == second;

                return first.SequenceEqual(second);
            }
        }

        List<AndroidLocalNotification> scheduledAndroidLocalNotifications;
        List<AndroidLocalNotification> ScheduledAndroidLocalNotifications
        {
            get
            {
                if (scheduledAndroidLocalNotifications == null)
                {
                    scheduledAndroidLocalNotifications = new List<AndroidLocalNotification>();
                }
                return scheduledAndroidLocalNotifications;
            }
            set
            {
                scheduledAndroidLocalNotifications = value;
            }
        }

        public override void Schedule(LocalNotification ln)
        {
            if (ln == null) return;

            var aln = new AndroidLocalNotification
            {
                title = Encoding.UTF8.GetBytes(ln.Title ?? string.Empty),
                message = Encoding.UTF8.GetBytes(ln.Message ?? string.Empty),
                when = ln.FireDate.ToUnixMS()
            };

            Schedule(aln);
        }

        public override void Cancel(LocalNotification ln)
        {
            if (ln == null) return;

            // Built exactly as in Schedule, so that Equals finds the record that Schedule stored.
            var aln = new AndroidLocalNotification
            {
                title = Encoding.UTF8.GetBytes(ln.Title ?? string.Empty),
                message = Encoding.UTF8.GetBytes(ln.Message ?? string.Empty),
                when = ln.FireDate.ToUnixMS()
            };

            Cancel(aln);
        }

        public override void CancelAll()
        {
            if (ScheduledAndroidLocalNotifications.IsNullOrEmpty())
                return;

            // Works on a copy because each Cancel removes its entry from the live list, which
            // would break enumeration of that list.
            var scheduledAndroidLocalNotificationsCopy = new List<AndroidLocalNotification>(ScheduledAndroidLocalNotifications);

            foreach (var aln in scheduledAndroidLocalNotificationsCopy)
            {
                Cancel(aln);
            }
        }

        public override void ClearAll()
        {
            using (AndroidJavaClass AndroidNotificationClass = new AndroidJavaClass("com.melvolor.mahjongcity.NotificationHandler"))
            {
                AndroidNotificationClass.CallStatic("cancelShownNotifications");
            }
        }

        public override void ClearBadgeNumber()
        {
            using (AndroidJavaClass AndroidNotificationClass = new AndroidJavaClass("com.melvolor.mahjongcity.NotificationHandler"))
            {
                AndroidNotificationClass.CallStatic("clearBadgeCount");
            }
        }

        void Schedule(AndroidLocalNotification aln)
        {
            // When notifications are disabled in the settings, nothing is sent to the native side
            // or recorded.
            if (!NotificationsEnabled) return;

            using (var cls_AndroidNotificationScheduler = new AndroidJavaClass("com.melvolor.mahjongcity.NotificationScheduler"))
            {
                cls_AndroidNotificationScheduler.CallStatic("scheduleNotification", aln.title, aln.message, aln.when);
            }
            ScheduledAndroidLocalNotifications.Add(aln);

            UpdatePrefs();
        }

        void Cancel(AndroidLocalNotification aln)
        {
            // Runs whatever the settings flag says. This lets the base class cancel everything
            // after notifications are switched off.
            using (var cls_AndroidNotificationScheduler = new AndroidJavaClass("com.melvolor.mahjongcity.NotificationScheduler"))
                cls_AndroidNotificationScheduler.CallStatic("cancelPendingNotification", aln.title, aln.message, aln.when);

            // Removes only the first equal record; a record that is not in the list is ignored,
            // though the native cancel call has already been made.
            ScheduledAndroidLocalNotifications.Remove(aln);
            UpdatePrefs();
        }

        void UpdatePrefs()
        {
            // Overwrites the whole saved list each time, so the prefs always mirror the in-memory
            // list.
            PlayerPrefs.SetString(PrefsKey, JsonMapper.ToJson(ScheduledAndroidLocalNotifications));
        }
    }
}
