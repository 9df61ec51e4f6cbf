/*
 * Slots button that shows the spin token count in a bubble and stays locked until the player's
 * absolute level reaches the dog challenge minimum. Awake subscribes to token and progress changes
 * and calls both handlers once with null to set the starting state. OnDestroy unsubscribes unless
 * the data framework is already gone. A click opens the slot machine popup when unlocked,
 * otherwise a store toast naming the required level.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class InterfaceSlotsButton : MonoBehaviour
    {
        [SerializeField] private GameObject bubbleGo;
        [SerializeField] private TextMeshPro spinCoinAmount;
        [SerializeField] private Button button;
        [SerializeField] private PageStore store;
        [SerializeField] private GameObject lockedObject;

        private bool active = false;
        private static UserDataBehaviour UserData { get { return DataFramework.Instance.UserData; } }
        private static GameConfigBehaviour GameConfig { get { return DataFramework.Instance.GameConfig; } }

        private void Awake()
        {
            Assert.IsTrue(button != null, "button != null");
            Assert.IsTrue(spinCoinAmount != null, "spinCoinAmount != null");
            Assert.IsTrue(bubbleGo != null, "bubbleGo != null");
            Assert.IsTrue(store != null, "store!=null");
            Assert.IsTrue(lockedObject != null, "lockedObject!=null");

            UserData.Consumables.SpinTokensChanged += OnTokensChanged;
            UserData.ProgressChanged += OnProgressChanges;

            OnTokensChanged(null);
            OnProgressChanges(null);
        }

        private void OnTokensChanged(Setting setting)
        {
            int tokens = UserData.Consumables.SpinTokens;
            // The bubble hides at zero tokens, but the text is still updated.
            bubbleGo.SetActive(tokens > 0);

            spinCoinAmount.text = tokens.ToString();
        }

        private void OnProgressChanges(Dictionary<string, string> dict)
        {
            // Maps the highest progressed level to an absolute index, and reaching the minimum
            // exactly unlocks the button: index 20 with a minimum of 20 is active.
            SetActive(GameConfig.Worlds.GetAbsoluteLevelIndex(UserData.Progress.Max)>=GameConfig.GameConfiguration.ui.dogChallenge.minAbsLevelNumber);
        }

        private void SetActive(bool value)
        {
            active = value;
            // The lock overlay is the inverse of active and is only toggled when it disagrees, for
            // example when active is true while the overlay is still shown.
            if (lockedObject.activeSelf == value)
                lockedObject.SetActive(!value);
        }

        public void OnClick()
        {
            if (active)
            {
                PopupManager.Instance.ShowPU(PopupType.SlotMachine, OpenFlags.None, null);
            }
            else {
                // The localized format receives the minimum level as its first format argument.
                store.ShowToast(string.Format(I2.Loc.ScriptLocalization.Get("pa_store_minLevelSlotsToast"), DataFramework.Instance.GameConfig.GameConfiguration.ui.dogChallenge.minAbsLevelNumber));
            }
        }

        private void OnDestroy()
        {
            if (!DataFramework.IsNull)
            {
                UserData.Consumables.SpinTokensChanged -= OnTokensChanged;
                UserData.ProgressChanged -= OnProgressChanges;
            }
        }
    }
}
