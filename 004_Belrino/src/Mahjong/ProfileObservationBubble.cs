/*
 * Shows a count badge for newly unlocked profile features among the content types set in
 * observedTypes, and hides itself when that count is zero. Each refresh filters the configured
 * profile selection data to those types and asks the profile observer for a count, passing type.
 * It refreshes on every screen change, when enabled, and when ForceUpdate is called.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class ProfileObservationBubble : MonoBehaviour
    {
        #region --- Functions ---
        public void ForceUpdate()
        {
            OnCurrentScreenChanged(null, null);
        }
        #endregion

        #region --- Unity methods ---
        private void Awake()
        {
            Assert.IsTrue(observedTypes != null, "observedTypes != null");
            Assert.IsTrue(bubbleText != null, "bubbleText != null");

            DataFramework.Instance.ScreenObserver.CurrentScreenChanged -= OnCurrentScreenChanged;
            // Removing first stops a duplicate subscription. The subscription lasts from Awake to
            // OnDestroy rather than enable to disable, so a later screen change can show the
            // bubble again after it has hidden itself.
            DataFramework.Instance.ScreenObserver.CurrentScreenChanged += OnCurrentScreenChanged;
        }

        private void OnEnable()
        {
            OnCurrentScreenChanged(null, null);
        }

        private void OnDestroy()
        {
            // If the framework singleton is already gone, for example during shutdown,
            // unsubscribing is skipped.
            if (!DataFramework.IsNull)
            {
                DataFramework.Instance.ScreenObserver.CurrentScreenChanged -= OnCurrentScreenChanged;
            }
        }
        #endregion

        #region --- Event Handlers ---
        private void OnCurrentScreenChanged(object sender, ScreenChangedEventArgs e)
        {
            var profileTypes = DataFramework.Instance.GameConfig.GameConfiguration.profileSelectionData.ToArray();
            var retVal = profileTypes.Where(p => observedTypes.Contains(p.ContentType)).ToArray();
            var unlockedCount = DataFramework.Instance.ProfileObserver.GetCountOfNewlyUnlockedFeatures(retVal, type);
            // Action not needed and bubble would show 0
            this.gameObject.SetActive(unlockedCount > 0);
            bubbleText.text = unlockedCount > 0 ? unlockedCount.ToString() : string.Empty;
        }
        #endregion

        #region --- Inspector Variables ---
        [SerializeField]
        private ProfileSelectionContentType[] observedTypes;
        [SerializeField]
        private TMP_Text bubbleText;
        [SerializeField]
        private ProfileSelectionContentType type;
        #endregion
    }
}
