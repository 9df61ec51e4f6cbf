using System;
using System.Collections.Generic;
using System.Linq;
using Belrino.LNS;
using I2.Loc;
using Belrino.Mahjong.LNS;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Local notifications sent by the server: reminders fired a set time after the app goes to
    /// the background, and one for the moment the hearts are full again. The handler asks for
    /// them each time the app loses focus, so they follow the latest configuration and hearts.
    /// </summary>
    public class LocalNotificationConfiguration : BaseConfiguration<LocalNotificationConfiguration.LocalNotificationConfigurationWrapper>
    {
        public class NotificationWrapper
        {
            public string titleLocId = string.Empty;
            public string messageLocId = string.Empty;
            public GameConfiguration.Duration sendAfter = new GameConfiguration.Duration();
        }

        public class LocalNotificationConfigurationWrapper
        {
            public List<NotificationWrapper> reminders = new List<NotificationWrapper>();
            public NotificationWrapper fullHearts;
        }

        public LocalNotificationConfiguration(LocalNotificationHandler handler)
        {
            handler.RegisterNotificationFuncs(this, GetNotifications);
        }

        private LocalNotification[] GetNotifications()
        {
            if (configuration == null)
            {
                return null;
            }

            var notifications = (configuration.reminders ?? new List<NotificationWrapper>())
                .Select(r => CreateNotification(r, DateTime.UtcNow.Add(r.sendAfter.GetTimeSpan())))
                .ToList();

            // Only a player low on hearts is told when they are full again.
            var consumables = DataFramework.Instance.UserData.Consumables;
            if (configuration.fullHearts != null && consumables.Hearts < consumables.MaxHearts &&
                consumables.Hearts <= DataFramework.Instance.GameConfig.Goods.heart.maxHeartCountToScheduleFullHeartNotification)
            {
                notifications.Add(CreateNotification(configuration.fullHearts, consumables.CalcMaxHeartDate()));
            }

            return notifications.ToArray();
        }

        private static LocalNotification CreateNotification(NotificationWrapper notification, DateTime fireDate)
        {
            return new LocalNotification
            {
                Title = ScriptLocalization.Get(notification.titleLocId),
                Message = ScriptLocalization.Get(notification.messageLocId),
                FireDate = fireDate,
                ApplicationIconBadgeNumber = 1
            };
        }
    }
}
