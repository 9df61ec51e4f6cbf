// Stand-in for the game's Java plugin com.melvolor.mahjongcity.Sharing: the share sheet; it records what was shared.
using System.Collections.Generic;

namespace UnityEngine.AndroidPlugins
{
    /// <summary>One share call: the file and the texts the share sheet would show.</summary>
    public class SharedItem
    {
        public string Path;
        public string Description;
        public string Title;
        public string ChooserTitle;
        public string FileProviderAuthority;
    }

    public static class Sharing
    {
        public const string ClassName = "com.melvolor.mahjongcity.Sharing";

        public static readonly List<SharedItem> Shared = new List<SharedItem>();

        internal static void Register()
        {
            Shared.Clear();
            // share answers an empty string on success, else the error text.
            AndroidJavaPlugins.Register(ClassName, "share", args =>
            {
                Shared.Add(new SharedItem
                {
                    Path = (string)args[0],
                    Description = (string)args[1],
                    Title = (string)args[2],
                    ChooserTitle = (string)args[3],
                    FileProviderAuthority = (string)args[4],
                });
                return string.Empty;
            });
        }
    }
}
