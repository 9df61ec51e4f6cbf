/*
 * Notification service for the editor in which every override is empty. The base class still
 * subscribes to the settings change event and calls these empty CancelAll and ClearAll overrides.
 */
using Belrino.Mahjong;

namespace Belrino.LNS
{
    public class LocalNotificationServiceEditor : LocalNotificationServiceBase
    {
        public LocalNotificationServiceEditor(UserDataBehaviour userData) : base(userData)
        {
        }

        public override void Schedule(LocalNotification ln)
        {
        }

        public override void Cancel(LocalNotification ln)
        {
        }

        public override void CancelAll()
        {
        }

        public override void ClearAll()
        {
        }

        public override void ClearBadgeNumber()
        {
        }
    }
}
