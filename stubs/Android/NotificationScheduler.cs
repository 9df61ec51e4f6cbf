// Stand-in for the game's Java plugin com.melvolor.mahjongcity.NotificationScheduler: the local notifications the
// device would show, kept in lists that tests can read. (NotificationHandler's tray and badge clearing need no
// replacement: they answer the default.)
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.AndroidPlugins
{
    /// <summary>One local notification as the game hands it to the scheduler (title and message as UTF-8 bytes).</summary>
    public class ScheduledNotification
    {
        public string Title;
        public string Message;
        /// <summary>Fire time in Unix milliseconds.</summary>
        public long When;

        internal ScheduledNotification(object[] args)
        {
            Title = Encoding.UTF8.GetString((byte[])args[0]);
            Message = Encoding.UTF8.GetString((byte[])args[1]);
            When = (long)args[2];
        }

        internal bool SameAs(ScheduledNotification other)
        {
            return Title == other.Title && Message == other.Message && When == other.When;
        }
    }

    public static class NotificationScheduler
    {
        public const string ClassName = "com.melvolor.mahjongcity.NotificationScheduler";

        /// <summary>Pending notifications, in scheduling order.</summary>
        public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();
        /// <summary>Every cancel request, whether or not it matched a pending notification.</summary>
        public static readonly List<ScheduledNotification> Cancelled = new List<ScheduledNotification>();

        internal static void Register()
        {
            Scheduled.Clear();
            Cancelled.Clear();
            AndroidJavaPlugins.Register(ClassName, "scheduleNotification", args =>
            {
                Scheduled.Add(new ScheduledNotification(args));
                return null;
            });
            AndroidJavaPlugins.Register(ClassName, "cancelPendingNotification", args =>
            {
                var cancelled = new ScheduledNotification(args);
                Cancelled.Add(cancelled);
                Scheduled.RemoveAll(cancelled.SameAs);
                return null;
            });
        }
    }
}
