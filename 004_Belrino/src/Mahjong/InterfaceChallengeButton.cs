using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class InterfaceChallengeButton : MonoBehaviour
    {
        [SerializeField] private GameObject container;
        [SerializeField] private GameObject levelMap;
        [SerializeField] private GameObject countBubble;
        [SerializeField] private TMP_Text   claimableCount;

        /// <summary>
        /// The Awake method is called immediately after prefab is instantiated in the scene.
        /// Serialized references are set automatically, most of the references are set in the scene.
        /// </summary>
        private void Awake()
        {
            Assert.IsTrue((container != null), "container != null");
            Assert.IsTrue((levelMap != null), "levelMap != null");
            Assert.IsTrue((countBubble != null), "countBubble != null");
            Assert.IsTrue((claimableCount != null), "claimableCount != null");
        }

        /// <summary>
        /// Start is called on the frame when a script is enabled just before any of the Update methods is called the first time.
        /// </summary>
        private void Start()
        {
            // Subscribed for the whole lifetime and removed in OnDestroy.
            DataFramework.Instance.Challenges.DailyChallengesChanged += OnChallengesChanged;
            
            // Below the minimum level the button stays hidden and listens to progress until the
            // level is reached.
            if (DataFramework.Instance.Challenges.MinDailyChallengesLevelReached())
            {
                container.SetActive(true);
                UpdateClaimBubble();
            }
            else 
            {
                container.SetActive(false);
                DataFramework.Instance.UserData.ProgressChanged += OnProgressChanged;
            }
        }

        private void OnProgressChanged(Dictionary<string, string> dict)
        {
            if (DataFramework.Instance.Challenges.MinDailyChallengesLevelReached())
            {   
                container.SetActive(true);
                UpdateClaimBubble();
                // Unsubscribes once shown, because the button never needs to hide again.
                DataFramework.Instance.UserData.ProgressChanged -= OnProgressChanged;
            }
        }

        private void OnChallengesChanged(object sender, EventArgs e) 
        {
            UpdateClaimBubble();
        }

        /// <summary>
        /// Executed before the destruction of GameObject this component is attached to
        /// </summary>
        private void OnDestroy()
        {
            // The data framework may already be gone at shutdown; touching Instance then would
            // fail.
            if (!DataFramework.IsNull)
            {
                // Removing a handler that was never added or already removed has no effect, so
                // this is done unconditionally.
                DataFramework.Instance.UserData.ProgressChanged -= OnProgressChanged;
                DataFramework.Instance.Challenges.DailyChallengesChanged -= OnChallengesChanged;
            }

        }

        /// <summary>
        /// This is called by the button itself
        /// </summary>
        public void OnButtonPressed()
        {
            // Tells the popup whether it was opened from the level map, read from whether the map
            // is active in the hierarchy at press time.
            PopupManager.Instance.ShowPU(PopupType.Challenges, OpenFlags.None, new PopupChallengeData() { openedInLevelMap = levelMap.activeInHierarchy });
        }

        private void UpdateClaimBubble()
        {
            // The bubble is hidden until dailies have started, and also when nothing is claimable.
            if (DataFramework.Instance.Challenges.StartedDailies)
            {
                int claimCount = DataFramework.Instance.Challenges.ClaimableDailyChallangeCount();
                
                countBubble.SetActive(claimCount > 0);
                claimableCount.text = claimCount.ToString();
            } 
            else 
            {
                countBubble.SetActive(false);
            }
        }

        /// <summary>
        /// Happens when showing pu to update on time
        /// </summary>
        void OnEnable()
        {
            // OnEnable can run before challenges are ready, so the bubble is refreshed only once
            // they are initialized.
            if (Challenges.IsInitialized)
            {
                UpdateClaimBubble();
            }
        }
    }
}
