/*
 * Shows star progress toward the current landmark on the level map as a bar and an "n/30" text,
 * and lets the player claim the landmark gift once enough stars are collected. It subscribes to
 * user progress changes when the level map reports ready, or on enable if the map is already
 * ready. Each change re-reads the current landmark index and the world star count. SetStarCount
 * decides whether the landmark is claimable and drives both the wobble animation and the bar,
 * while AddStar and SetReducedStarCount adjust the shown count from outside. Pressing the button
 * either applies the landmark unlock to the level map or opens the get-more-stars popup.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Field that is always updated with the current process.
    /// </summary>
    public class InterfaceLandmarkUi : MonoBehaviour
    {
        private static UserDataBehaviour UserData { get { return DataFramework.Instance.UserData; } }
        private static GameConfigBehaviour GameConfig { get { return DataFramework.Instance.GameConfig; } }
        private static UIContextManager UIContext { get { return DataFramework.Instance.UiContextManager; } }
        /// <summary>
        /// Looked up by the UI context's current world index on every access rather than cached.
        /// </summary>
        private WorldSetting CurrentWorldProgress { get { return UserData.Progress.Worlds[UIContext.CurrentWorldIndex]; } }

        private Landmark landmark;
        private int currentLandmarkIndex;
        /// <summary>
        /// True only when the world's stars reach the landmark's StarsNeeded and that landmark is
        /// not yet claimed; OnButtonPressed relies on it.
        /// </summary>
        public bool IsClaimable { get; private set; }

        [SerializeField] private Image processBar;
        [SerializeField] private TMP_Text processText;
        [SerializeField] private LevelMapBehaviour levelMap;
        [SerializeField] private Animator animator;
        [SerializeField] private TMP_Text descriptionText;
        [SerializeField] private Text clickTarget;

        /// <summary>
        /// Clears landmark data, should only be used when restarting world without cleaning all collectables
        /// </summary>
        public void ClearLandmark()
        {
            landmark = null;
        }

        private int amount;
        private int goal;
        private int starCount;

        /// <summary>
        /// Setting the value also refreshes the text and the bar against a fixed goal of 30, so 12
        /// gives "12/30" and a fill of 0.4; a negative value fails the assertion.
        /// </summary>
        private int Amount
        {
            get
            {
                return amount;
            }

            set
            {
                Assert.IsTrue(value >= 0);
                amount = value;
                goal = 30;
                processText.text = amount + "/" + goal;
                processBar.fillAmount = (float)amount / goal;
            }
        }

        /// <summary>
        /// Resolves the current landmark from the level map, so it needs a ready map whose current
        /// landmark index is 0 or more.
        /// </summary>
        private void SetStarCount(int count)
        {
            starCount = count;

            currentLandmarkIndex = levelMap.GetCurrentLandmarkIndex();
            Assert.IsTrue(currentLandmarkIndex >= 0);
            landmark = levelMap.GetLandmark(currentLandmarkIndex);

            IsClaimable = (count >= landmark.Data.StarsNeeded) && !CurrentWorldProgress.Landmarks[currentLandmarkIndex].Claimed;

            if (IsClaimable)
                StartGiftWobble();
            else
                StopGiftWobble();

            // A claimable landmark shows a full bar; otherwise the count wraps every 30, so 47
            // stars show "17/30" and 60 show "0/30".
            Amount = IsClaimable ? 30 : count % 30;
        }

        private void Awake()
        {
            Assert.IsTrue(processBar != null);
            Assert.IsTrue(processText != null);
            Assert.IsTrue(levelMap != null);
            Assert.IsTrue(animator != null);

            // Subscribed in Awake so the map becoming ready is heard even while this object is
            // disabled; OnDestroy removes it.
            levelMap.LevelMapReady += OnLevelmapReady;
        }

        private void OnEnable()
        {
            // Removing before adding keeps a single subscription when OnEnable and OnLevelmapReady
            // both run.
            UserData.ProgressChanged -= OnProcessChanged;
            UserData.ProgressChanged += OnProcessChanged;
            // With the map not yet ready, the first refresh waits for OnLevelmapReady.
            if (levelMap.IsLevelMapReady)
                OnProcessChanged(null);
        }

        private void OnDisable()
        {
            if (!DataFramework.IsNull)
                UserData.ProgressChanged -= OnProcessChanged;
        }

        private void OnLevelmapReady(object sender, EventArgs e)
        {
            UserData.ProgressChanged -= OnProcessChanged;
            UserData.ProgressChanged += OnProcessChanged;
            OnProcessChanged(null);
        }

        private void StartGiftWobble()
        {
            // Animator parameters are only set while the object is active in the hierarchy.
            if (gameObject.activeInHierarchy)
                animator.SetBool("GiftOpenable", true);
        }

        private void StopGiftWobble()
        {
            if (gameObject.activeInHierarchy)
                animator.SetBool("GiftOpenable", false);
        }

        /// <summary>
        /// Remove the given count of stars from the current count of progress.
        /// </summary>
        public void SetReducedStarCount(int countToReduce)
        {
            // Stops the wobble first; SetStarCount starts it again if the reduced count is still
            // claimable.
            StopGiftWobble();
            var worldStarCount = CurrentWorldProgress.WorldStarCount();
            // With 35 world stars and a reduction of 5, the bar is computed from 30 stars.
            SetStarCount(worldStarCount - countToReduce);
        }

        /// <summary>
        /// Adds a star to the current count of progress.
        /// </summary>
        public void AddStar()
        {
            animator.SetTrigger("NewStar");
            // Counts up from the last star count this component set rather than re-reading the
            // world's total.
            SetStarCount(starCount + 1);
        }

        public void OnButtonPressed()
        {
            Assert.IsTrue(currentLandmarkIndex >= 0);

            // Claiming hands the level map a progress struct that carries this landmark's index.
            if (IsClaimable)
            {
                Assert.IsFalse(CurrentWorldProgress.Landmarks[currentLandmarkIndex].Claimed);

                UserProgress.ProgressStruct progress = new UserProgress.ProgressStruct()
                {
                    UnlockedLandmarkIndex = currentLandmarkIndex,
                    HasLandmarkProgress = true
                };

                levelMap.ApplyProgress(progress, LeaveLevelType.None);
            }
            else
            {
                // The popup receives the bar's current text, such as "17/30".
                PopupManager.Instance.ShowPU(PopupType.GetMoreStars, OpenFlags.None, new GetMoreStarsPUData() { collectedAmountString = processText.text });
            }
        }

        public void ShowOpenAnimation()
        {
            animator.SetTrigger("GiftOpen");
        }

        private void OnDestroy()
        {
            if (!DataFramework.IsNull)
            {
                levelMap.LevelMapReady -= OnLevelmapReady;
                UserData.ProgressChanged -= OnProcessChanged;
            }
        }

        private void OnProcessChanged(Dictionary<string, string> dict)
        {
            // Changes are ignored until the map is ready and while the object is inactive;
            // OnEnable and OnLevelmapReady refresh later.
            if ((!levelMap.IsLevelMapReady) || !gameObject.activeInHierarchy)
                return;

            currentLandmarkIndex = levelMap.GetCurrentLandmarkIndex();
            // An index of -1 means there is no current landmark, so the button is hidden and stops
            // taking raycasts.
            if (currentLandmarkIndex == -1)
            {
                animator.SetBool("ShowButton", false);
                if (clickTarget != null)
                    clickTarget.raycastTarget = false;
            }
            else
            {
                if (clickTarget != null)
                    clickTarget.raycastTarget = true;
                animator.SetBool("ShowButton", true);
                SetStarCount(CurrentWorldProgress.WorldStarCount());
            }
        }
    }
}
