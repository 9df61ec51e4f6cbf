using System;
using System.Collections.Generic;
using CommandLibrary;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    /// <summary>
    /// A city's sign on the world map: its name, a lock until the world is unlocked and one stamp per
    /// claimed landmark. The button opens the city map.
    /// </summary>
    public class CitySign : MonoBehaviour
    {
        [SerializeField]
        private Button cityButton;
        [SerializeField]
        private TMP_Text nameText;
        [SerializeField]
        private GameObject lockedGO;
        [SerializeField]
        private GameObject[] stamps;

        private string data;
        private bool animationMode;

        private static UserDataBehaviour UserData
        {
            get { return DataFramework.Instance.UserData; }
        }

        private static GameConfigBehaviour GameConfig
        {
            get { return DataFramework.Instance.GameConfig; }
        }

        public Button CityButton
        {
            get { return cityButton; }
        }

        /// <summary>
        /// The world name; setting it shows the sign's state for that world.
        /// </summary>
        public string Data
        {
            get { return data; }
            set
            {
                data = value;
                nameText.text = ScriptLocalization.Get(value);
                UpdateState();
            }
        }

        public bool Activated
        {
            set { cityButton.interactable = value; }
        }

        private WorldSetting World
        {
            get { return UserData.Progress.Worlds[GameConfig.Worlds.GetWorldIndex(data)]; }
        }

        /// <summary>
        /// Removes the lock: it grows a little, then shrinks away.
        /// </summary>
        public IEnumerable<CommandDelegate> GetUnlockCommands()
        {
            return new[]
            {
                Commands.Do(() => lockedGO.SetActive(true)),
                Commands.ScaleTo(lockedGO, 1.2f, 0.2, Ease.OutSin()),
                Commands.ScaleTo(lockedGO, 0f, 0.3, Ease.InBack()),
                Commands.Do(() =>
                {
                    lockedGO.SetActive(false);
                    lockedGO.transform.localScale = Vector3.one;
                })
            };
        }

        /// <summary>
        /// Shows the stamps of the landmarks before the given one and hides the given one, so the
        /// stamp animation can put it on.
        /// </summary>
        public void SetActiveAnimationMode(int landmarkIndex)
        {
            animationMode = true;
            for (int i = 0; i < stamps.Length; i++)
            {
                stamps[i].SetActive(i < landmarkIndex);
            }
        }

        /// <summary>
        /// Presses the landmark's stamp onto the sign, then calls onDone.
        /// </summary>
        public void StampAnimation(Action onDone, int landmarkIndex)
        {
            Assert.IsTrue(landmarkIndex < stamps.Length, "landmarkIndex < stamps.Length");
            var stamp = stamps[landmarkIndex];

            var queue = new CommandQueue();
            queue.Enqueue(
                Commands.Do(() =>
                {
                    stamp.transform.localScale = Vector3.one * 2f;
                    stamp.SetActive(true);
                }),
                Commands.ScaleTo(stamp, 1f, 0.3, Ease.OutBounce()),
                Commands.Do(() =>
                {
                    animationMode = false;
                    onDone();
                }));
            StartCoroutine(queue.WaitTillFinished());
        }

        private void UpdateState()
        {
            if (data == null || animationMode)
            {
                return;
            }

            var world = World;
            lockedGO.SetActive(!world.Unlocked);
            // A locked world's sign does not open its city.
            cityButton.enabled = world.Unlocked;
            for (int i = 0; i < stamps.Length; i++)
            {
                stamps[i].SetActive(i < world.Landmarks.Count && world.Landmarks[i].Claimed);
            }
        }

        private void OnProgressChanged(Dictionary<string, string> dict)
        {
            UpdateState();
        }

        private void Awake()
        {
            Assert.IsTrue(cityButton != null, "cityButton != null");
            Assert.IsTrue(nameText != null, "nameText != null");
            Assert.IsTrue(lockedGO != null, "lockedGO != null");

            UserData.ProgressChanged += OnProgressChanged;
        }

        private void OnDestroy()
        {
            if (!DataFramework.IsNull)
            {
                UserData.ProgressChanged -= OnProgressChanged;
            }
        }
    }
}
