// Stand-in for UnityEngine.WWW: reads file:// URLs and local paths at once; there is no network, so remote URLs fail with an error.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        readonly byte[] bytes;
        readonly string fileName;

        public WWW(string url)
        {
            try
            {
                if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    error = "Cannot resolve destination host";
                }
                else
                {
                    string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
                    bytes = File.ReadAllBytes(path);
                    fileName = Path.GetFileNameWithoutExtension(path);
                }
            }
            catch (Exception exception)
            {
                error = exception.Message;
            }
        }

        /// <summary>Null when the file was read.</summary>
        public string error { get; private set; }
        /// <summary>The request is done when it is made.</summary>
        public override bool keepWaiting { get { return false; } }

        /// <summary>A texture of the PNG's size (its pixels are not decoded), else Unity's 8x8 stand-in for data that is no image.</summary>
        public Texture2D texture
        {
            get
            {
                bool png = bytes != null && bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
                int w = png ? bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19] : 8;
                int h = png ? bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23] : 8;
                return new Texture2D(w, h) { name = fileName };
            }
        }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s.Replace("+", " ")); }
    }
}
