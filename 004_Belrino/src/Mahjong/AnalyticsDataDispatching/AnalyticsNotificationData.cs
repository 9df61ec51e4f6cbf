/*
 * Keeps the notification's fields as string entries in the inherited DataDict, one key per
 * property. Each setter replaces the entry under its key, and each getter reads it back through
 * GetValueOrDefault.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
    /// <summary>
    /// The notification the app was started or resumed from.
    /// </summary>
    public class AnalyticsNotificationData : AnalyticsData
    {
        public AnalyticsNotificationData()
        {
        }

        public string Title
        {
            get { return this.GetValueOrDefault<string>("title"); }
            set { this.DataDict["title"] = new AnalyticsDataEntry<string>(value); }
        }

        public string Message
        {
            get { return this.GetValueOrDefault<string>("message"); }
            set { this.DataDict["message"] = new AnalyticsDataEntry<string>(value); }
        }

        public string Badge
        {
            get { return this.GetValueOrDefault<string>("badge"); }
            set { this.DataDict["badge"] = new AnalyticsDataEntry<string>(value); }
        }

        public string FireDate
        {
            get { return this.GetValueOrDefault<string>("fireDate"); }
            // The fire date is kept as text, so it keeps whatever format the caller passes in.
            set { this.DataDict["fireDate"] = new AnalyticsDataEntry<string>(value); }
        }

        public string Fb_push_campaign
        {
            get { return this.GetValueOrDefault<string>("fb_push_campaign"); }
            // This key stays in the snake-case form fb_push_campaign, unlike the camel-case keys
            // of the other properties.
            set { this.DataDict["fb_push_campaign"] = new AnalyticsDataEntry<string>(value); }
        }
    }
}
