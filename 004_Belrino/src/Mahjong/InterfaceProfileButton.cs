/*
 * Hides the profile button until the player's highest progressed level reaches the profile FTUE
 * index, and listens to progress changes only while the button is hidden.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    [RequireComponent(typeof(Button))]
    public class InterfaceProfileButton : MonoBehaviour
    {
        [SerializeField] private LevelMapBehaviour levelMap;
        [SerializeField] private WorldMapMenu worldMap;
        
        private static PopupManager PopupManager
        {
            get { return PopupManager.Instance; }
        }

        public void OnProfileButtonTriggered()
        {

        }

        private void UpdateVisibility()
        {
            // Deactivating this object is what hides the button. Once it is shown, the handler
            // unsubscribes, so later progress changes are ignored.
            this.gameObject.SetActive(DataFramework.Instance.UserData.Progress.Max >= FTUEManager.Instance.ProfileFTUEIndex);
            if (this.gameObject.activeSelf)
                DataFramework.Instance.UserData.ProgressChanged -= OnProgressChanged;
        }

        private void OnProgressChanged(Dictionary<string, string> dict)
        {
            UpdateVisibility();
        }

        private void Start()
        {
            UpdateVisibility();
            // Subscribes only while still hidden; OnDestroy unsubscribes again, which is harmless
            // if the handler was never added.
            if (!gameObject.activeSelf)
                DataFramework.Instance.UserData.ProgressChanged += OnProgressChanged;
        }

        private void OnDestroy()
        {
            if (!DataFramework.IsNull)
            {
                DataFramework.Instance.UserData.ProgressChanged -= OnProgressChanged;
            }
        }
    }
}
