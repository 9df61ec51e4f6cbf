using System.Security.Cryptography;
using LitJson;
using UnityEngine;

namespace Belrino.Extension
{
    /// <summary>
    /// Helpers for LitJson data.
    /// </summary>
    public static class JsonExtension
    {
        /// <summary>
        /// The credential, lambda and base configuration resources are shipped encrypted and their
        /// key is not part of this project, so nothing is decoded here: a missing asset gives
        /// null and a present one throws, which the callers log as a failed load.
        /// </summary>
        public static JsonData GetDecryptedJson(TextAsset jsonAsset)
        {
            if (jsonAsset == null)
            {
                return null;
            }

            throw new CryptographicException("Resource '" + jsonAsset.name + "' is encrypted and its key is not available.");
        }

        /// <summary>
        /// The string value of the key, or the default when the data is no object, lacks the key or
        /// holds null under it.
        /// </summary>
        public static string GetStringValueOrDefault(this JsonData data, string key, string defaultValue)
        {
            if (data == null || !data.IsObject || !data.ContainsKey(key) || data[key] == null)
            {
                return defaultValue;
            }

            return data[key].ToString();
        }
    }
}
