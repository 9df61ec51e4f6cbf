/*
 * Exposes the current world's assets, data and index from the asset bundle manager, and re-raises
 * its asset change as WorldAssetsChanged for UI code.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class UIContextManager : MonoBehaviour
    {
        [SerializeField] private GameConfigBehaviour gameConfig;
        [SerializeField] private AssetBundleManager bundleManager;

        public WorldAssets CurrentWorldAssets
        {
            get { return bundleManager.CurrentWorldAssets; }
        }

        public int CurrentWorldIndex
        {
            get { return gameConfig.Worlds.GetWorldIndex(bundleManager.CurrentWorldData); }
        }

        public WorldData CurrentWorldData
        {
            get { return bundleManager.CurrentWorldData; }
        }

        public delegate void WorldAssetsChangedEventHandler(object sender, EventArgs e);

        public event WorldAssetsChangedEventHandler WorldAssetsChanged;

        private void Awake()
        {
            Assert.IsTrue(gameConfig != null, "gameConfig != null");
            Assert.IsTrue(bundleManager != null, "bundlesBehaviour != null");
        }

        private void Start()
        {
            // Subscribed in Start and removed in OnDestroy, both on the same bundle manager
            // reference.
            bundleManager.CurrentWorldAssetsChanged += UpdateWorldAssets;
        }

        private void OnDestroy()
        {
            bundleManager.CurrentWorldAssetsChanged -= UpdateWorldAssets;
        }

        private void UpdateWorldAssets()
        {
            // Listeners get no event data; they read the new state from the properties above.
            if (WorldAssetsChanged != null)
            {
                WorldAssetsChanged.Invoke(this, EventArgs.Empty);
            }

            // Only at play time, each enabled Mask under this object is turned off and on again so
            // it rebuilds its masking with the new world assets; disabled masks are left alone.
            if (Application.isPlaying)
            {
                foreach (var mask in GetComponentsInChildren<Mask>())
                {
                    if (mask.enabled)
                    {
                        mask.enabled = false; mask.enabled = true;
                    }
                }
            }
        }
    }
}
