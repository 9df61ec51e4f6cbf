using UnityEngine;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Opens links outside the app.
    /// </summary>
    public static class URLHelper
    {
        /// <summary>
        /// An empty link is ignored instead of opening a blank page.
        /// </summary>
        public static void OpenURL(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            Application.OpenURL(url);
        }
    }
}
