/*
 * Fills one sprite-based leaderboard row from a RankingEntry. UpdateWithData loads the avatar from
 * Resources or, asynchronously, from Facebook, then sets the shortened name, the frame and the
 * score. It works out the displayed rank, which a row can share with the row above it, and assigns
 * it through RankNumber, whose setter updates the rank text, medals and gift frame. That rank also
 * feeds the league badge, and the own row gets its own backgrounds and text material.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.Assertions;
using I2.Loc;
using Belrino.UI;

namespace Belrino.Mahjong
{
    public class LeaderboardProfileContainer : MonoBehaviour
    {
        private static LeaderboardBehaviour Leaderboard { get { return DataFramework.Instance.Leaderboard; } }

        protected int RankNumber
        {
            get { return rankNumber; }
            set
            {
                rankNumber = value;
                // Any negative value marks an unranked row and shows "--" instead of a number.
                rankText.text = value >= 0 ? value.ToString() : "--";
                
                // Adjust medals
                if (medals.Length > 0)
                {
                    // Ranks 1 to 3 switch on the medal at index rank minus one; any other rank
                    // leaves the medals as they are.
                    switch (value) {
                        case 1:
                            medals[0].enabled = true;
                            break;
                        case 2:
                            medals[1].enabled = true;
                            break;
                        case 3:
                            medals[2].enabled = true;
                            break;
                        default:
                            break;
                    }
                }

                // Adjust frame
                var ranks = LeaderboardBehaviour.DecendingGiftRanks;
                // At most four thresholds, so the gift index computed below stays under four.
                Assert.IsTrue(ranks.Count <= 4);
                // frameNumber counts down once per threshold the zero-based rank is within.
                // Example: ranks {9,4,1,0} and rank 3 (index 2) passes 9 and 4 and stops at 1,
                // giving frame 2; a rank beyond every threshold, or an unranked row, leaves
                // frameNumber equal to the count and no frame is shown.
                int frameNumber = ranks.Count;
                for (int i = 0; i < ranks.Count; i++)
                {
                    if (RankNumber >= 0 && RankNumber - 1 <= ranks[i])
                        frameNumber--;
                    else
                        break;
                }
                if (frameNumber < ranks.Count)
                    gifts[frameNumber].enabled = true;
            }
        }

        /// <summary>
        /// Opens the user profile popup for the entry last given to UpdateWithData.
        /// </summary>
        public void OnEntryClicked()
        {            
            PopupManager.Instance.ShowPU(PopupType.UserProfile, OpenFlags.None, new UserProfilePuData
            {
                userProfile = entry
            });
        }

        /// <summary>
        /// upperEntry is the row directly above, if any; it is read only to copy its rank when both
        /// rows show the same score text.
        /// </summary>
        public void UpdateWithData(RankingEntry entry, LeaderboardProfileContainer upperEntry = null)
        {
            Assert.IsTrue(entry != null);
            this.entry = entry;

            // Profile picture
            if (entry.profilePictureSpriteId == UserProfile.FacebookProfilePictureId)
            {
                // A Facebook picture id without Facebook data falls back to the default avatar at
                // the local sprite scale.
                if (entry.facebook == null)
                {
                    profilePicture.sprite = GetDefaultAvatar();
                    profilePicture.transform.localScale = Vector3.one * 1.45f;
                }
                else
                    LoadPictureFromFacebook(entry.facebook.id);
            }
            else
            {
                // Avatar sprites are looked up by id under Avatars, and Avatars/0 is used when
                // none loads.
                profilePicture.sprite = Resources.Load<Sprite>("Avatars/" + entry.profilePictureSpriteId) ?? GetDefaultAvatar();   
                profilePicture.transform.localScale = Vector3.one * 1.45f;
            }

            // Profile name
            var profileName = WWW.UnEscapeURL(string.IsNullOrEmpty(entry.profileName) || entry.profileName.Equals("Guest") ?
                ScriptLocalization.Get(GuestProfileLocTag) : entry.profileName);
            // Only the text before the first zero-width space is shown.
            profileName = profileName.Split('\u200B')[0];
            // Names longer than 15 characters are cut to 14 plus an ellipsis, so a 20 character
            // name is shown as 17 characters.
            if (profileName.Length > 15)
                profileName = profileName.Substring(0, Math.Min(profileName.Length, 14)) + "...";
            this.profileName.text = profileName;

            // Profile frame
            profileFrame.sprite = Resources.Load<Sprite>("Frames/" + entry.profileBorderSpriteId) ?? GetDefaultFrame();
            
            // Profile score
            var score = (entry.isOwn && Leaderboard.State == LeaderboardState.RunningWithScore) ?
                Mathf.Max(entry.score, DataFramework.Instance.UserData.Progress.RedStarCount(Leaderboard.Leaderboard.tournamentInfo.tournament)) :
                entry.score;
            // For the own row, while the leaderboard runs with a score, the shown value is the
            // larger of the server score and the local red star count for the current tournament.
            // The text is set before the rank block because ties compare the text of the row
            // above: scores 50, 50, 40 at entry ranks 0, 1, 2 show ranks 1, 1, 3.
            scoreText.text = score.ToString();

			// Adjust rank and relegation/promotion arrows
			if (entry.rank == -1)
                RankNumber = -1;
            else if (upperEntry == null || !upperEntry.scoreText.text.Equals(scoreText.text))
                RankNumber = entry.rank + 1;
            else
                RankNumber = upperEntry.RankNumber;
            var ldb = DataFramework.Instance.Leaderboard;
            // The badge gets LeagueClass.None when there is no ranking information, together with
            // the displayed rank, which may be -1 or a rank shared with the row above.
            badge.Init(ldb.HasRankingInformation ? ldb.CurrentLeague : LeagueClass.None, RankNumber);
            // The own row swaps both backgrounds and uses its own material for the score, name and
            // rank text.
            if (entry.isOwn)
            {
                bgRenderer.sprite = ownBg;
                starBgRenderer.sprite = ownStarBg;
                scoreText.fontSharedMaterial = ownTmpMat;
                this.profileName.fontSharedMaterial = ownTmpMat;
                rankText.fontSharedMaterial = ownTmpMat;
            }
        }

        /// <summary>
        /// The picture arrives through a callback, so profilePicture is checked in case the row was
        /// destroyed first. The scale normalises the texture to 50 pixels and then applies
        /// FacebookPicScale, so a 100 pixel wide texture gets an x scale of 0.5 × 3.76 = 1.88.
        /// </summary>
        private void LoadPictureFromFacebook(string facebookId)
        {
            DataFramework.Instance.FBHandler.GetPicture(facebookId, s =>
            {
                if (profilePicture != null)
                {
                    profilePicture.sprite = s;
                    profilePicture.transform.localScale = new Vector3(50 / s.textureRect.width * FacebookPicScale.x, 50 / s.textureRect.height * FacebookPicScale.y);
                }
            }, null);
        }

        protected virtual void Awake()
        {
            Assert.IsTrue(profilePicture != null);
            Assert.IsTrue(profileFrame != null);
            Assert.IsTrue(profileName != null);
            Assert.IsTrue(rankText != null);
            Assert.IsTrue(scoreText != null);
        }

        private static Sprite GetDefaultAvatar()
        {
            return Resources.Load<Sprite>("Avatars/0");
        }

        private static Sprite GetDefaultFrame()
        {
            return Resources.Load<Sprite>("Frames/0");
        }

        /// <summary>
        /// Backing field for RankNumber: the displayed one-based rank, or -1.
        /// </summary>
        private int rankNumber;

        private static readonly Vector3 FacebookPicScale = new Vector3(3.76f, 3.76f, 1.0f);

        private RankingEntry entry;

        [SerializeField]
        protected SpriteRenderer profilePicture;

        [SerializeField]
        protected SpriteRenderer profileFrame;

        [SerializeField]
        protected LeagueBadge badge;

        // medal for rank <=3
        [SerializeField]
        protected SpriteRenderer[] medals;

        // gift for best 4
        [SerializeField]
        protected SpriteRenderer[] gifts;

        [SerializeField]
        protected TextMeshPro profileName;

        [SerializeField]
        protected TextMeshPro rankText;

        [SerializeField]
        protected TextMeshPro scoreText;

        [SerializeField]
        protected Sprite ownBg;

        [SerializeField]
        protected Sprite ownStarBg;

        [SerializeField]
        protected Material ownTmpMat;

        [SerializeField]
        protected SpriteRenderer bgRenderer;

        [SerializeField]
        protected SpriteRenderer starBgRenderer;

        /// <summary>
        /// Localization key for the name shown when a profile name is empty or "Guest".
        /// </summary>
        private const string GuestProfileLocTag = "profileName_guest";
    }
}
