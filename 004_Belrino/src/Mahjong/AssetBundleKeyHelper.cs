using System;
using System.Linq;
using Belrino.Extension;
using UnityEngine.Assertions;

#if UNITY_EDITOR
using UnityEngine.Assertions;
#endif


namespace Belrino.Mahjong
{
  /// <remarks>
  /// Keys have the form: &lt;worldName&gt;.&lt;assetBundleType&gt;
  /// Hashed keys have the form: &lt;worldName&gt;_&lt;hash&gt;.&lt;assetBundleType&gt;
  /// </remarks>
  public static class AssetBundleKeyHelper
  {
    private const string KeyFormat = "{0}.{1}";
    private const string HashedKeyFormat = "{0}_{1}.{2}";

    /// <summary>
    /// Is currently used as hash in case there is no hash yet, e. g. for looking up
    /// asset keys in AssetDatabase. That means when querying the AssetDatabase, the hash is not
    /// taken but instead a substitution is queried.
    /// F. I. this query looks like: &lt;worldName&gt;_&lt;white space string&gt;.&lt;assetBundleType&gt;
    /// </summary>
    private const string WhitespaceString = "*";


    public static Tuple<AssetBundleType, string> FromKey(string key)
    {
      Assert.IsFalse(key.IsNullOrEmpty(), "key.IsNullOrEmpty()");

      var splittedKey = key.Split('.');

      Assert.IsTrue(splittedKey != null && splittedKey.Length == 2, "splittedKey != null && splittedKey.Length == 2");

      var fileType = (AssetBundleType) Enum.Parse(typeof(AssetBundleType), splittedKey[1], true);
      var worldName = splittedKey[0];

      return new Tuple<AssetBundleType, string>(fileType, worldName);
    }

    public static Tuple<AssetBundleType, string, string> FromHashedKey(string hashedKey)
    {
      Assert.IsFalse(hashedKey.IsNullOrEmpty(), "key.IsNullOrEmpty()");

      var splittedHashedKey = hashedKey.Split('_', '.');

      Assert.IsTrue(splittedHashedKey != null && splittedHashedKey.Length == 3, "splittedHashedKey != null && splittedHashedKey.Length == 3");

      var fileType = (AssetBundleType)Enum.Parse(typeof(AssetBundleType), splittedHashedKey[2], true);
      var worldName = splittedHashedKey[0];
      var hash = splittedHashedKey[1];

      return new Tuple<AssetBundleType, string, string>(fileType, worldName, hash);
    }

    public static string ToKey(AssetBundleType type, string worldName)
    {
      Assert.IsFalse(worldName.IsNullOrEmpty(), "worldName.IsNullOrEmpty()");

      return string.Format(KeyFormat, worldName, type).ToLowerInvariant();
    }

    /// <remarks>
    /// Does not change the original key.
    /// </remarks>
    public static string ToKey(string hashedKey)
    {
      Assert.IsFalse(hashedKey.IsNullOrEmpty(), "hashedKey.IsNullOrEmpty()");

      var typeAndWorldNameAndHash = FromHashedKey(hashedKey);

      Assert.IsTrue(typeAndWorldNameAndHash != null, "typeAndWorldNameAndHash != null");

      return ToKey(typeAndWorldNameAndHash.Item1, typeAndWorldNameAndHash.Item2);
    }

    public static string ToHashedKey(AssetBundleType type, string worldName, string hash)
    {
      Assert.IsFalse(worldName.IsNullOrEmpty(), "worldName.IsNullOrEmpty()");
      Assert.IsFalse(hash.IsNullOrEmpty(), "hash.IsNullOrEmpty()");

      return string.Format(HashedKeyFormat, worldName, hash, type).ToLowerInvariant();
    }

    public static string ToHashedKey(string key, string hash)
    {
      Assert.IsFalse(key.IsNullOrEmpty(), "key.IsNullOrEmpty()");
      Assert.IsFalse(hash.IsNullOrEmpty(), "hash.IsNullOrEmpty()");

      var typeAndWorldName = FromKey(key);

      Assert.IsTrue(typeAndWorldName != null, "typeAndWorldName != null");

      return ToHashedKey(typeAndWorldName.Item1, typeAndWorldName.Item2, hash);
    }

    /// <summary>
    /// Builds a hashed key from a key with a whitespace constant in place of the hash.
    /// This is needed to query AssetBundlePaths from the AssetDatabase, because at this stage, we don't know
    /// the hash over all files within the AssetBundle yet.
    /// </summary>
    public static string ToWhitespacedHashedKey(string key)
    {
      Assert.IsFalse(key.IsNullOrEmpty(), "key.IsNullOrEmpty()");

      var typeAndWorldName = FromKey(key);

      Assert.IsTrue(typeAndWorldName != null, "typeAndWorldName != null");

      return string.Format(HashedKeyFormat, typeAndWorldName.Item2, WhitespaceString, typeAndWorldName.Item1).ToLowerInvariant();
    }
  }
}
