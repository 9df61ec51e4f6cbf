/*
 * Routes the Android back key, read each frame as Escape, to registered listeners in the priority
 * order set in the inspector, and stops at the first listener that claims it. Listeners register
 * by type, and Awake must seed those types before any RegisterListener call.
 */
using Belrino.Mahjong.AnalyticsDataDispatching;
using Belrino.UI;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class GoogleBackButtonManager : MonoBehaviour
    {
        /// <summary>
        /// Listener types are tried in this array order, and the first one that answers Claimed
        /// handles the press.
        /// </summary>
        [SerializeField, Header("Order determines priority: Top to Bottom")]
        private BackButtonListener[] listeners;

        private System.Collections.Generic.Dictionary<BackButtonListener, IBackButtonListener> listenerDict;

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && !ButtonBlockManager.ButtonsBlocked)
            {
                InvokeBackButtonEvent();
            }
        }

        public void RegisterListener(IBackButtonListener listener, BackButtonListener type)
        {
            // The indexer throws for a type missing from the listeners array, since Awake only
            // adds those keys.
            Assert.IsFalse(listenerDict[type] != null, "listener added twice!");
            listenerDict[type] = listener;
        }

        public void RemoveListener(BackButtonListener type)
        {
            // The key is kept with a null value so later lookups still find it.
            listenerDict[type] = null;
        }

        private void InvokeBackButtonEvent()
        {
            // Presses are also ignored while any FTUE runs or a popup is animating.
            if (!ButtonBlockManager.ButtonsBlocked && !FTUEManager.Instance.IsRunningFTUE<FTUEBase>() && !PopupManager.IsAnimating)
            {
                foreach (var listener in listeners)
                {
                    if (listenerDict[listener] != null &&
                        listenerDict[listener].OnGoogleBackButtonPressed() == GoogleBackButtonState.Claimed)
                    {
                        DataFramework.Instance.AnalyticsDataDispatcher.FireUITouched(new AnalyticsUserInputData
                        {
                            UserInputAction = "Google back button pressed",
                            UserInputTouchPos = "Back button pos",
                            UserInputComponentPath = "The phone"
                        }, AnalyticsFireMode.GeneralCache);
                        
                        // Runs only after a listener has claimed the press, just before the loop
                        // stops.
                        DataFramework.Instance.ButtonBlockManager.BlockButtons(false, ButtonTag.None);
                        break;
                    }
                }
            }
        }

        private void Awake()
        {
            listenerDict = new System.Collections.Generic.Dictionary<BackButtonListener, IBackButtonListener>();

            foreach (var listener in listeners)
            {
                // Every configured type starts with no listener, so each lookup in
                // InvokeBackButtonEvent finds a key.
                listenerDict[listener] = null;
            }
        }
    }
}
