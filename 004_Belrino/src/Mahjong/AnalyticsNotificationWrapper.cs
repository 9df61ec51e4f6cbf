/*
 * Holds notification fields as public fields for JSON mapping. FbPushPayload parses
 * fb_push_payload into a FacebookPayload on every access and returns null when that string is
 * empty.
 */
using LitJson;

namespace Belrino.Mahjong
{
    public class AnalyticsNotificationWrapper
    {
        public class FacebookPayload
        {
            public string campaign;
        }
        
        public string title;
        public string alert;
        public string message;
        public int badge;
        public string fireDate;
        public string isPush;
        public string fb_push_payload;
        public bool isOnLaunch;
        
        public FacebookPayload FbPushPayload => string.IsNullOrEmpty(fb_push_payload) ? null : JsonMapper.ToObject<FacebookPayload>(fb_push_payload);
    }
}
