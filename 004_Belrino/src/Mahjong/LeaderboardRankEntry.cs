/*
 * Fills one UI-based leaderboard row, built from Image and TMP_Text, from a RankingEntry, with no
 * medals, gifts or badge. UpdateWithData sets the avatar, the shortened name, the frame and the
 * score, and writes the rank straight into the rank text. The stored entry is what OnEntryClicked,
 * which is virtual, opens in the user profile popup.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Assertions;
using I2.Loc;
using Belrino.UI;

namespace Belrino.Mahjong
{
    public class LeaderboardRankEntry : MonoBehaviour
    {
        private static LeaderboardBehaviour Leaderboard { get { return DataFramework.Instance.Leaderboard; } }

        public virtual void OnEntryClicked()
        {
            PopupManager.Instance.ShowPU(PopupType.UserProfile, OpenFlags.None, new UserProfilePuData
            {
                userProfile = entry
            });
        }

        /// <summary>
        /// The rank text is "--" for rank -1 and otherwise rank + 1. A row whose score text equals
        /// that of the row above copies that row's rank text instead, so scores 80, 80, 60 show 1,
        /// 1, 3. The score text is written first because that comparison reads it.
        /// </summary>
        public void UpdateWithData(RankingEntry entry, LeaderboardRankEntry upperEntry = null)
        {
            Assert.IsTrue(entry != null);
            this.entry = entry;

            // Profile picture
            if (entry.profilePictureSpriteId == UserProfile.FacebookProfilePictureId)
            {
                if (entry.facebook == null)
                {
                    profilePicture.sprite = GetDefaultAvatar();
                    // SetNativeSize resizes the image to the sprite's pixel size before the scale
                    // is reset to one.
                    profilePicture.SetNativeSize();
                    profilePicture.transform.localScale = Vector3.one;
                }
                else
                    LoadPictureFromFacebook(entry.facebook.id);                    
            }
            else
            {
                // Unknown avatar ids fall back to Avatars/0.
                profilePicture.sprite = Resources.Load<Sprite>("Avatars/" + entry.profilePictureSpriteId) ?? GetDefaultAvatar();
                profilePicture.SetNativeSize();
                profilePicture.transform.localScale = Vector3.one;
            }
                                
            // Profile name
            var profileName = WWW.UnEscapeURL(string.IsNullOrEmpty(entry.profileName) || entry.profileName.Equals("Guest") ?
                ScriptLocalization.Get(GuestProfileLocTag): entry.profileName);
            // Keeps only the text before the first zero-width space.
            profileName = profileName.Split('\u200B')[0];
            // A name over 15 characters becomes its first 14 characters plus an ellipsis.
            if (profileName.Length > 15)
                profileName = profileName.Substring(0, Math.Min(profileName.Length, 14)) + "...";            
            this.profileName.text = profileName;

            // Profile frame
            profileFrame.sprite = Resources.Load<Sprite>("Frames/" + entry.profileBorderSpriteId) ?? GetDefaultFrame();

            // Profile score            
            scoreText.text = entry.score.ToString();

            // Adjust rank
            if (entry.rank == -1)
                rankText.text = "--";
            else if (upperEntry == null || !upperEntry.scoreText.text.Equals(scoreText.text))
                rankText.text = (entry.rank + 1).ToString();
            else
                rankText.text = upperEntry.rankText.text;
        }

        /// <summary>
        /// The callback may run after the row is destroyed, hence the null check. Facebook pictures
        /// use native size with the fixed FacebookPicScale instead of a scale of one.
        /// </summary>
        private void LoadPictureFromFacebook(string facebookId)
        {
            DataFramework.Instance.FBHandler.GetPicture(facebookId, s =>
            {
                if (profilePicture != null)
                {
                    profilePicture.sprite = s;
                    profilePicture.SetNativeSize();
                    profilePicture.transform.localScale = FacebookPicScale;
                }
            }, null);
        }

        /// <summary>
        /// Applies the Facebook picture scale and a fixed 50 by 50 size; the image's transform is a
        /// RectTransform because it is a UI element.
        /// </summary>
        public void SetToFBSize()
        {
            profilePicture.transform.localScale = FacebookPicScale;
            (profilePicture.transform as RectTransform).sizeDelta = new Vector2(50f, 50f);
        }

        private Sprite GetDefaultAvatar()
        {
            return Resources.Load<Sprite>("Avatars/0");
        }

        private Sprite GetDefaultFrame()
        {
            return Resources.Load<Sprite>("Frames/0");
        }

        protected virtual void Awake()
        {
            Assert.IsTrue(profilePicture != null);
            Assert.IsTrue(profileFrame != null);
            Assert.IsTrue(profileName != null);
            Assert.IsTrue(rankText != null);
            Assert.IsTrue(scoreText != null);
        }

        private static readonly Vector3 FacebookPicScale = new Vector3(2.63f, 2.76f, 1.0f);

        private RankingEntry entry;

        [SerializeField]
        protected Image profilePicture;

        [SerializeField]
        protected Image profileFrame;

        [SerializeField]
        protected TMP_Text profileName;

        [SerializeField]
        protected TMP_Text rankText;

        [SerializeField]
        protected TMP_Text scoreText;

        private const string GuestProfileLocTag = "profileName_guest";
    }
}
