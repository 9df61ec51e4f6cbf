// Stand-in for the Soomla SDK's Soomla.JSONObject: a JSON value built by Add; added strings make a JSON array.
// Hands on to LitJson.
using LitJson;

namespace Soomla
{
    public class JSONObject
    {
        readonly JsonData data = new JsonData();

        public JSONObject()
        {
            data.SetJsonType(JsonType.Array);
        }

        public void Add(string str)
        {
            data.Add(str);
        }

        /// <summary>The value as JSON text, e.g. ["a","b"].</summary>
        public override string ToString()
        {
            return data.ToJson();
        }
    }
}
