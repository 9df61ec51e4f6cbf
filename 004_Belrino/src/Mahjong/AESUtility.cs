/*
 * Encrypts and decrypts byte arrays with AES, using a key and IV decoded from Base64 constants and
 * a fresh AesManaged built on each call.
 */
namespace Belrino.Mahjong
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Cryptography;

    public static class AESUtility
    {
        const string KeyString = "<BASE64_AES_KEY>";
        const string IVString = "<BASE64_AES_IV>";

        static AesManaged AES
        {
            get {
                AesManaged aes = new AesManaged();
                aes.Key = Convert.FromBase64String(KeyString);
                aes.IV = Convert.FromBase64String(IVString);
                return aes;
            }
        }

        public static byte[] Encrypt(byte[] plain)
        {
            MemoryStream ms = new MemoryStream();
            CryptoStream crypto = new CryptoStream(ms, AES.CreateEncryptor(), CryptoStreamMode.Write);
            crypto.Write(plain, 0, plain.Length);
            // Closing the CryptoStream writes the final padded block, so the MemoryStream is read
            // only afterwards.
            crypto.Close();
            byte[] encrypted = ms.ToArray();
            return encrypted;
        }

        public static byte[] Decrypt(byte[] encrypted)
        {
            MemoryStream ms = new MemoryStream(encrypted);
            CryptoStream crypto = new CryptoStream(ms, AES.CreateDecryptor(), CryptoStreamMode.Read);
            List <byte> output = new List <byte>();
            // Reads decrypted bytes one at a time until ReadByte returns -1 at the end of the
            // stream.
            int r = crypto.ReadByte();
            while (r != -1)
            {
                output.Add((byte)r);
                r = crypto.ReadByte();
            }
            return output.ToArray();
        }
    }
}
