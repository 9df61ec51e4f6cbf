// Stand-in for the AWS SDK's Amazon.Runtime.Internal.ClientContext: the app and custom values a client sends along
// with its calls, as JSON. The game sets the private _custom field by reflection.
using System.Collections.Generic;
using LitJson;

namespace Amazon.Runtime.Internal
{
    public class ClientContext
    {
        readonly string appId;
        IDictionary<string, string> _custom;

        public ClientContext(string appId)
        {
            this.appId = appId;
        }

        /// <summary>{"custom":{...},"services":{"mobile_analytics":{"app_id":...}}}</summary>
        public string ToJsonString()
        {
            var custom = new JsonData();
            custom.SetJsonType(JsonType.Object);
            if (_custom != null)
            {
                foreach (var pair in _custom)
                {
                    custom[pair.Key] = pair.Value;
                }
            }
            var analytics = new JsonData();
            analytics["app_id"] = appId;
            var services = new JsonData();
            services["mobile_analytics"] = analytics;
            var json = new JsonData();
            json["custom"] = custom;
            json["services"] = services;
            return json.ToJson();
        }
    }
}
