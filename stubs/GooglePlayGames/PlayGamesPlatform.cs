// Stand-in for GooglePlayGames.PlayGamesPlatform and UnityEngine.Social / SocialPlatforms.ILocalUser: no Play Games service here, so the local user is never signed in.
using System;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        void Authenticate(Action<bool, string> callback);
    }
}

namespace UnityEngine
{
    /// <summary>The social platform of the device: Play Games.</summary>
    public static class Social
    {
        public static ILocalUser localUser { get { return PlayGamesPlatform.Instance.localUser; } }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static readonly PlayGamesPlatform instance = new PlayGamesPlatform();
        readonly ILocalUser user = new LocalUser();

        public static PlayGamesPlatform Instance { get { return instance; } }

        public ILocalUser localUser { get { return user; } }

        public void SetSilentAuthentication(bool silent) { }

        public void SignOut() { }

        /// <summary>Nobody is signed in, so no achievement unlocks.</summary>
        public void UnlockAchievement(string achievementId, Action<bool> callback)
        {
            if (callback != null) callback(false);
        }

        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get { return false; } }
            public string id { get { return string.Empty; } }

            public void Authenticate(Action<bool, string> callback)
            {
                if (callback != null) callback(false, "Play Games sign-in is not available on this device");
            }
        }
    }
}
