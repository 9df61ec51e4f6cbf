/*
 * Holds the settings of one local notification as plain settable properties with no logic of its
 * own. LocalNotificationHandler collects arrays of these and passes each one to its service's
 * Schedule call.
 */
using System;
using System.Collections;

namespace Belrino.LNS
{
    public sealed class LocalNotification
    {
        public string Message { get; set; }

        public string Title { get; set; }

        public string LaunchImage { get; set; }

        public int ApplicationIconBadgeNumber { get; set; }

        public DateTime FireDate { get; set; }

        public CalendarIdentifier RepeatCalendar { get; set; }

        public CalendarUnit RepeatInterval { get; set; }

        public string SoundName { get; set; }

        public string TimeZone { get; set; }

        /// <summary>
        /// Untyped IDictionary, so keys and values are not checked at compile time.
        /// </summary>
        public IDictionary UserInfo { get; set; }
    }
}
