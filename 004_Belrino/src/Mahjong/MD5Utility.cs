using System;
using System.IO;
using System.Security.Cryptography;

namespace Belrino.Mahjong
{
    /// <summary>
    /// MD5 of a file in the form S3 reports as the ETag of a single-part upload: 32 lowercase hex
    /// digits.
    /// </summary>
    public static class MD5Utility
    {
        /// <summary>
        /// Empty when the file does not exist, so a missing local copy never matches an ETag.
        /// </summary>
        public static string GetMD5Hash(string path)
        {
            if (!File.Exists(path))
            {
                return string.Empty;
            }

            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(path))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
    }
}
