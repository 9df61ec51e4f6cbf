/*
 * Shared base for the per-platform notification services. It reads the enabled flag from the
 * user's settings and subscribes to that flag's change event. When notifications are switched off,
 * it cancels all scheduled notifications and then clears the shown ones through the subclass
 * overrides.
 */
using Belrino.Mahjong;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.LNS
{
    public abstract class LocalNotificationServiceBase
    {
        UserDataBehaviour userData;

        protected bool NotificationsEnabled
        {
            get { return userData.Settings.NotificationsEnabled; }
        }

        public LocalNotificationServiceBase(UserDataBehaviour userData)
        {
            // Checked first because the next lines dereference userData to subscribe.
            Assert.IsTrue(userData != null, "userData != null");

            this.userData = userData;
            this.userData.Settings.NotificationsEnabledChanged += OnNotificationChanged;
        }

        ~LocalNotificationServiceBase()
        {
            if (userData != null)
            {
                userData.Settings.NotificationsEnabledChanged -= OnNotificationChanged;
            }
        }

        /// <summary>
        /// Only the switch to disabled acts; enabling again does not reschedule anything.
        /// </summary>
        private void OnNotificationChanged(Setting setting)
        {
            if (!NotificationsEnabled)
            {
                CancelAll();
                ClearAll();
            }
        }
        
        public abstract void Schedule(LocalNotification ln);
        public abstract void Cancel(LocalNotification ln);
        public abstract void CancelAll();
        public abstract void ClearAll();
        public abstract void ClearBadgeNumber();
    }
}
