/*
 * Shows the level-failed popup. UpdatePopup stores the FailPUData and restyles the popup for
 * butterfly, hard or normal levels. OnEnable resets the retry button, starts a delayed
 * sound-and-animation sequence and, outside butterfly mode, attaches and initialises the shared
 * friends ranking. OnEnable reads failPUData, so UpdatePopup has to run first. OnRestart and
 * ClosePU both leave through an interstitial ad and share the isClosing flag, so only the first of
 * them acts until the popup is disabled.
 */
using UnityEngine;
using Belrino.Extension;
using UnityEngine.UI;
using CommandLibrary;
using Facebook;
using I2.Loc;
using TMPro;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class PopupFail : PopupBase
    {
        /// <summary>
        /// Anchored Y of the background in the non-butterfly layout, applied in OnEnable.
        /// </summary>
        static readonly float YPosNormal = 77;

        [SerializeField, Tooltip("Time offset in seconds to wait before activating the animation block after the start of the pop-up move in animation.")]
        float animationStartDelay = 0.4f;

        [SerializeField]
        GameObject animBlock;

        [SerializeField]
        AnimationClip failClip;

        [SerializeField]
        Button againButton;

        [SerializeField]
        RectTransform bgTrans;

        [SerializeField]
        RectTransform frameTrans;

        [SerializeField]
        Image[] regularImages;

        [SerializeField]
        Sprite[] hardSprites;

        [SerializeField]
        Sprite[] butterSprites;

        /// <summary>
        /// Filled from regularImages' original sprites on first use, so the normal layout can
        /// restore them after hard or butterfly sprites were swapped in.
        /// </summary>
        Sprite[] regularSprites;

        [SerializeField]
        TMP_Text headerText;

        [SerializeField]
        Material normalFont;

        [SerializeField]
        Material hardFont;

        [SerializeField]
        Material butterFont;

        [SerializeField]
        GameObject butterGo;

        [SerializeField]
        TMP_Text butterAmountText;

        [SerializeField]
        float bgHeightNormal;

        [SerializeField]
        float bgHeightButter;

        [SerializeField]
        float frameHeightNormal;

        [SerializeField]
        float frameHeightButter;

        /// <summary>
        /// Set by OnRestart or ClosePU and cleared only in OnDisable, so repeated taps cannot
        /// trigger a second ad or leave the level twice.
        /// </summary>
        bool isClosing = false;

        FailPUData failPUData;

        static AudioController AudioController { get { return AudioController.Instance; } }
        static AdMobIntegrationInterstitial AdMobInterstitial { get { return DataFramework.Instance.AdMobInterstitial; } }
        static UIContextManager UIContext { get { return DataFramework.Instance.UiContextManager; } }
        /// <summary>
        /// Ranking object owned by PopupManager; OnEnable reparents it under this popup.
        /// </summary>
        FBFriendsRanking fbFriendRankings { get { return PopupManager.FBFriendsRanking; } }

        public override bool HasBGEffect
        {
            get
            {
                return false;
            }
        }

        public void OnRestart()
        {
            // A positive butterfly seed marks the attempt as a butterfly level in the progress
            // passed to LeaveLevel.
            var progress = new UserProgress.ProgressStruct ();

            if (failPUData.levelContext.butterflySeed.seed > 0)
            {
                progress.PlayedButterFlyLevel = true;
            }

            if (!isClosing)
			{
                isClosing = true;

                // The Play popup restarts through gameController.StartLevel, and closing it leaves
                // the level as a loss with the progress built above.
                var playPuData = new PlayPUData
                {
                    level = failPUData.level,
                    levelNumber = failPUData.level.AbsoluteLevelNumber.ToString(),
                    isHard = failPUData.level.IsHard,
                    levelContext = failPUData.levelContext,
                    isRestarting = true,
                    onPlay = failPUData.gameController.StartLevel,
					onClose = () => { failPUData.levelStarter.LeaveLevel(LeaveLevelType.Lose, progress); }
				};

                // With hearts left, the ad runs first and then opens the Play popup on a cleared
                // stack; with none, the NewHearts popup receives the play data and level starter
                // instead.
                if (UserData.Consumables.Hearts > 0)
                {
                    AdMobInterstitial.Show(() =>
                    {
                        // Disabled inside the ad callback; OnEnable re-enables it on the next
                        // showing.
                        againButton.interactable = false;
                        PopupManager.ShowPU(PopupType.Play, OpenFlags.ClearStack, playPuData);
                    });
                }
                else
                {
                    PopupManager.ShowPU(PopupType.NewHearts, OpenFlags.ClearStack, new HeartsPuData
                    {
                        playPuData = playPuData,
                        levelStarter = failPUData.levelStarter
                    });
                }
            }
        }

		public override void ClosePU(bool closeLevel)
		{
            if (!isClosing)
			{
                // Same butterfly-seed rule as in OnRestart.
                var progress = new UserProgress.ProgressStruct ();

                if (failPUData.levelContext.butterflySeed.seed > 0)
                {
                    progress.PlayedButterFlyLevel = true;
                }

                isClosing = true;

				AdMobInterstitial.Show(() =>
				{
					// Cancels the fail ceremony coroutine so a pending sound or animation step
					// does not run after closing.
					StopAllCoroutines();
					base.ClosePU(closeLevel);
					failPUData.levelStarter.LeaveLevel(LeaveLevelType.Lose, progress);
				});
			}
		}

        protected override void UpdatePopup(PopupDataBase newData)
        {
            Assert.IsTrue(newData is FailPUData, "data is FailPUData");

            // Requests the interstitial load on receiving data, before OnRestart or ClosePU call
            // Show on it.
            DataFramework.Instance.AdMobInterstitial.TriggerForceLoad ();

            failPUData = (FailPUData)newData;

            HandleSpecialLevelInformation();
        }

        void HandleSpecialLevelInformation()
        {
            // Captured only once; later calls must not overwrite the originals with hard or
            // butterfly sprites.
            if(regularSprites.IsNullOrEmpty())
            {
                regularSprites = new Sprite[regularImages.Length];

                for (var i = 0; i < regularImages.Length; i++)
                {
                    regularSprites[i] = regularImages[i].sprite;
                }
            }

            // Layout follows levelResult.butterflyMode, not the butterfly seed that OnRestart and
            // ClosePU check.
            if (failPUData.levelResult.butterflyMode)
            {
                butterGo.SetActive(true);

                bgTrans.sizeDelta = new Vector2(bgTrans.sizeDelta.x, bgHeightButter);
                frameTrans.sizeDelta = new Vector2(frameTrans.sizeDelta.x, frameHeightButter);

                // The localized string is used as a format string, with the butterfly count as its
                // first argument.
                butterAmountText.text = string.Format(ScriptLocalization.Get("pu_fail_butterAmount"), failPUData.levelResult.butterFlyCount);

                headerText.fontSharedMaterial = butterFont;

                for (var i = 0; i < regularImages.Length; i++)
                {
                    // butterSprites is indexed in step with regularImages and needs at least as
                    // many entries.
                    regularImages[i].sprite = butterSprites[i];
                }
            }
            else
            {
                bgTrans.sizeDelta = new Vector2(bgTrans.sizeDelta.x, bgHeightNormal);
                frameTrans.sizeDelta = new Vector2(frameTrans.sizeDelta.x, frameHeightNormal);

                butterGo.SetActive(false);

                headerText.fontSharedMaterial = failPUData.level.IsHard ? hardFont : normalFont;

                for (var i = 0; i < regularImages.Length; i++)
                {
                    // hardSprites needs at least regularImages.Length entries; regularSprites puts
                    // back the originals captured above.
                    regularImages[i].sprite = failPUData.level.IsHard ? hardSprites[i] : regularSprites[i];
                }
            }
        }

        void Awake()
        {
            Assert.IsTrue(animBlock != null, "animBlock != null");
            Assert.IsTrue(failClip != null, "failClip != null");
            Assert.IsTrue(againButton != null, "againButton != null");
            Assert.IsTrue(bgTrans != null, "bgTrans != null");
        }

		/// <summary>
		/// Queue order: wait animationStartDelay (0.4 s by default), play the level-lost sound,
		/// then show animBlock. It runs as a coroutine on this popup, so StopAllCoroutines in
		/// ClosePU cancels any step still pending.
		/// </summary>
		void StartFailCeremony()
		{
            var queue = new CommandQueue();

            queue.Enqueue
            (
                Commands.WaitForSeconds(animationStartDelay)
            );

            queue.Enqueue
                (
                Commands.Do(() =>
                {
                    AudioController.PlayAudio(SoundEffectType.LevelLost);
                })
            );

            queue.Enqueue
            (
                Commands.Do(() =>
                {
                    animBlock.SetActive(true);
                })
            );

            StartCoroutine(queue.WaitTillFinished());
        }

        protected override void OnDisable()
        {
            // Cleared so the next showing can restart or close again.
            isClosing = false;
            base.OnDisable();
        }

        void OnEnable()
        {
            // Undoes the disable done in OnRestart's ad callback.
            againButton.interactable = true;

            // Hidden until the ceremony activates it after the delay.
            animBlock.gameObject.SetActive(false);

            StartFailCeremony();

            if (!failPUData.levelResult.butterflyMode)
            {
                // In butterfly mode the background keeps its current anchored position.
                bgTrans.anchoredPosition = new Vector2(0, YPosNormal);

                fbFriendRankings.transform.SetParent(transform, false);
                fbFriendRankings.gameObject.SetActive(true);
                // As first sibling, the ranking draws behind the popup's other children.
                fbFriendRankings.transform.SetAsFirstSibling();

                // The ranking is keyed by the world and level indices in non-persistent user data,
                // not by failPUData.level.
                var worldLevel = new WorldLevelIndex(UserData.NonPersistent.WorldIndex,
                    UserData.NonPersistent.LevelIndex);
                fbFriendRankings.Init(worldLevel, failPUData.levelResult);
            }
        }
    }
}
