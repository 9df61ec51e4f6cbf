// Stand-in for UnityEngine.PlayerPrefs: key-value store kept in memory, saved to a JSON file under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        /// <summary>Reads the saved prefs of that folder (none when the file is missing).</summary>
        internal static void Load(string persistentDataPath)
        {
            values.Clear();
            file = Path.Combine(persistentDataPath, "PlayerPrefs.json");
            if (!File.Exists(file)) return;
            JsonData data;
            try
            {
                data = JsonMapper.ToObject(File.ReadAllText(file));
            }
            catch (JsonException e)
            {
                Debug.LogWarning("PlayerPrefs file " + file + " could not be read: " + e.Message);
                return;
            }
            if (!data.IsObject) return;
            foreach (string key in data.Keys)
            {
                JsonData v = data[key];
                // Only int and string entries are read back: a long is cut to int and any other
                // value, such as a float, is dropped.
                if (v.IsInt) values[key] = (int)v;
                else if (v.IsLong) values[key] = (int)(long)v;
                else if (v.IsString) values[key] = (string)v;
            }
        }

        public static void Save()
        {
            // Until Load has set the file, Save writes nothing and the values live only in memory,
            // unlike Unity, whose PlayerPrefs always persist on Save.
            if (file == null) return;
            var writer = new JsonWriter { PrettyPrint = true };
            writer.WriteObjectStart();
            foreach (var pair in values)
            {
                writer.WritePropertyName(pair.Key);
                if (pair.Value is int) writer.Write((int)pair.Value);
                else writer.Write((string)pair.Value);
            }
            writer.WriteObjectEnd();
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, writer.ToString());
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }

        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value ?? ""; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            object v;
            return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }
    }
}
