// Stand-in for the MiniJSON-style Json class (global namespace): plain objects to and from JSON text, handing on to
// LitJson. Objects come back as Dictionary<string, object>, arrays as List<object>, numbers as long or double.
using System.Collections.Generic;
using LitJson;

public static class Json
{
    /// <summary>The value of the JSON text; null for null text.</summary>
    public static object Deserialize(string json)
    {
        return json == null ? null : ToPlain(JsonMapper.ToObject(json));
    }

    public static string Serialize(object obj)
    {
        return JsonMapper.ToJson(obj);
    }

    static object ToPlain(JsonData data)
    {
        if (data == null) return null;
        if (data.IsObject)
        {
            var dict = new Dictionary<string, object>();
            foreach (var key in data.Keys)
            {
                dict[key] = ToPlain(data[key]);
            }
            return dict;
        }
        if (data.IsArray)
        {
            var list = new List<object>();
            for (int i = 0; i < data.Count; i++)
            {
                list.Add(ToPlain(data[i]));
            }
            return list;
        }
        if (data.IsString) return (string)data;
        if (data.IsBoolean) return (bool)data;
        if (data.IsInt) return (long)(int)data;
        if (data.IsLong) return (long)data;
        if (data.IsDouble) return (double)data;
        return null;
    }
}
