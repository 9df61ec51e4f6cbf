/*
 * Keeps a map from asset bundle keys to their hashes, a list of included keys and a remote prefix.
 * Each overload that takes an AssetBundleType and a world name builds the key with
 * AssetBundleKeyHelper.ToKey and forwards to the string-key version, so both forms share one map.
 * A hashed key joins a key with its current hash through AssetBundleKeyHelper.ToHashedKey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belrino.Mahjong
{
    public class AssetBundleConfiguration
    {
        public static readonly string ConfigurationName = "assetBundleConfiguration";

        public Dictionary<string, string> hashMap = new Dictionary<string, string>();

        public List<string> includedKeys = new List<string>();

        public string remotePrefix;

        public string RemotePrefix => remotePrefix;

        public string[] GetAllHashedKeys()
        {
            // The order follows the dictionary's enumeration, which is not guaranteed to match
            // insertion order.
            var keys = hashMap.Select(kvp => AssetBundleKeyHelper.ToHashedKey(kvp.Key, kvp.Value)).ToArray();

            return keys;
        }

        public string GetHashedKey(AssetBundleType type, string worldName)
        {
            var key = AssetBundleKeyHelper.ToKey(type, worldName);
            return GetHashedKey(key);
        }

        /// <summary>
        /// When the key has no entry, GetHash returns null and that null is passed on to
        /// ToHashedKey.
        /// </summary>
        public string GetHashedKey(string key)
        {
            return AssetBundleKeyHelper.ToHashedKey(key, GetHash(key));
        }

        public string GetHash(AssetBundleType type, string worldName)
        {
            var key = AssetBundleKeyHelper.ToKey(type, worldName);
            return GetHash(key);
        }

        public string GetHash(string key)
        {
            return hashMap.ContainsKey(key) ? hashMap[key] : null;
        }

        public void UpdateHash(AssetBundleType type, string worldName, string hash)
        {
            var key = AssetBundleKeyHelper.ToKey(type, worldName);
            UpdateHash(key, hash);
        }

        public void UpdateHash(string key, string hash)
        {
            // The inequality test only skips rewriting an identical value. The indexer adds a
            // missing key or replaces an existing one either way.
            if (!hashMap.ContainsKey(key) || hashMap[key] != hash)
            {
                hashMap[key] = hash; //just overwrite
            }
        }

        public void DeleteHash(string key)
        {
            if (hashMap.ContainsKey(key))
            {
                hashMap.Remove(key);
            }
        }

        /// <summary>
        /// This is a linear search of the list, and duplicate entries do not change the result.
        /// </summary>
        public bool IsIncluded(string key)
        {
            return includedKeys.Contains(key);
        }
    }
}
