/*
 * Notification service for iOS in which nothing is scheduled. Schedule and Cancel only return
 * early on a null argument, and CancelAll, ClearAll and ClearBadgeNumber have empty bodies.
 */
using Belrino.Mahjong;

namespace Belrino.LNS
{
    public class LocalNotificationServiceiOS : LocalNotificationServiceBase
    {
        public LocalNotificationServiceiOS(UserDataBehaviour userData) : base(userData)
        {
        }

        public override void Schedule(LocalNotification ln)
        {
            if (ln == null) return;
        }

        public override void Cancel(LocalNotification ln)
        {
            if (ln == null) return;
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
