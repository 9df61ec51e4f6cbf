/*
 * Shows a vertically scrolling world map with one city sign per configured world, and moves the
 * player between it and a city's level map. Pressing a sign, or the back button, opens a city:
 * input is blocked, a plane transition plays, the city's asset bundle is loaded (the player may be
 * asked to allow a download), and the level map is then shown. Closing a city works differently:
 * GetCloseCityMapCommands returns a command list for the caller to run. That list transitions
 * back, scrolls to the current world and, after a new unlock, animates to the next sign.
 * CurrentCityName marks an open city, BlockUi gates input, and loadingBundleSucceed decides
 * whether opening finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Belrino.Extension;
using Belrino.UI;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Also listens for the back button; Awake registers it with the back button manager.
    /// </summary>
    public class WorldMapMenu : MonoBehaviour, IBackButtonListener
    {
        protected const float ScrollThreshold = 0.001f;
        protected const float AnimationSpeedNextUnlock = 600f;
        protected const float NextUnlockMoveDelay = 1.5f;

        [SerializeField]
        private CitySignPrefabs citySignPrefabs;
        [SerializeField]
        private GameObject comingSoonPrefab;
        [SerializeField]
        private LevelMapBehaviour levelMapMenu;
        [SerializeField]
        private RectTransform citySignInstantiateParent;
        [SerializeField]
        private MenuUI menuUI;
        [SerializeField]
        private ScrollRectExtended scrollRect;
        [SerializeField]
        private GameObject backButtonBar;
        [SerializeField]
        private GraphicRaycaster graphicRaycaster;

        /// <summary>
        /// Y holds the base canvas height, which InitButtons adds to the scroll content height.
        /// </summary>
        private readonly Vector2 CanvasOrientationSize = new Vector2(ResolutionHelper.GetScreenWidth(), ResolutionHelper.BaseHeight);

        private bool activated;
        private bool blockUi;

        /// <summary>
        /// One sign per world, filled by InitButtons in world order, so a world index maps directly
        /// to its sign.
        /// </summary>
        private CitySign[] citySigns;
        /// <summary>
        /// Last normalized scroll Y seen by OnScroll, used to measure how far each scroll event
        /// moved.
        /// </summary>
        private float oldScrollY;

        /// <summary>
        /// Reset to true by OpenCityMap and cleared by OnLoadingFailed; the final open step only
        /// runs while it is true.
        /// </summary>
        private bool loadingBundleSucceed;

        /// <summary>
        /// Set when the player declines the download popup, so OnLoadingFailed skips the
        /// no-internet error.
        /// </summary>
        private bool downloadDismissed;

        private static GameConfigBehaviour GameConfig
        {
            get { return DataFramework.Instance.GameConfig; }
        }

        private static UserDataBehaviour UserData
        {
            get { return DataFramework.Instance.UserData; }
        }

        private static UIContextManager UIContext
        {
            get { return DataFramework.Instance.UiContextManager; }
        }

        private static ScreenObserver ScreenObserver
        {
            get { return DataFramework.Instance.ScreenObserver; }
        }

        private static AssetBundleManager BundleManager
        {
            get { return DataFramework.Instance.AssetBundleManager; }
        }

        private static PopupManager PopupManager
        {
            get { return Belrino.Mahjong.PopupManager.Instance; }
        }

        /// <summary>
        /// Turning this on disables the raycaster, so no pointer input reaches the map until it is
        /// turned off.
        /// </summary>
        private bool BlockUi
        {
            get { return blockUi; }
            set
            {
                blockUi = value;
                graphicRaycaster.enabled = !value;
            }
        }

        /// <summary>
        /// The setter iterates citySigns, so it must not be used before InitButtons has run.
        /// </summary>
        public bool Activated
        {
            get { return activated; }
            set
            {
                activated = value;
                scrollRect.enabled = activated;
                citySigns.Foreach(c => c.Activated = activated);
            }
        }

        /// <summary>
        /// Null or empty while the world map is showing; OpenCityMap asserts this and sets the
        /// name, and closing or a failed load clears it.
        /// </summary>
        public string CurrentCityName { get; set; }

        /// <summary>
        /// Unity callback.
        /// </summary>
        private void OnEnable()
        {
            // The back button bar is shown only while this component is enabled.
            backButtonBar.SetActive(true);
        }

        /// <summary>
        /// Unity callback.
        /// </summary>
        private void OnDisable()
        {
            backButtonBar.SetActive(false);
        }

        /// <summary>
        /// Gets the current CitySign.
        /// </summary>
        /// <returns>The current CitySign.</returns>
        /// <see cref="CitySign"/>
        public CitySign GetCurrentCitySign()
        {
            // Indexes citySigns with the UI context's world index, which must be within the
            // configured world count.
            return citySigns[UIContext.CurrentWorldIndex];
        }

        /// <summary>
        /// OnGoogleBackButtonPressed callback.
        /// </summary>
        /// <see cref="IBackButtonListener"/>
        public GoogleBackButtonState OnGoogleBackButtonPressed()
        {
            // The press is only claimed, and a city opened, while this object is active in the
            // hierarchy; otherwise other listeners may handle it.
            if (gameObject.activeInHierarchy)
            {
                OnBackButtonPressed();
                return GoogleBackButtonState.Claimed;
            }
            else
            {
                return GoogleBackButtonState.Dismissed;
            }
        }

        /// <summary>
        /// Sets the "raycasting" allowed to this gameObject on or off.
        /// </summary>
        /// <param name="b">Set the "raycasting" allowed to this gameObject on / off.</param>
        public void SetActive(bool b)
        {
            // Toggles the whole GameObject that carries the raycaster, not just the raycaster
            // component.
            graphicRaycaster.gameObject.SetActive(b);
        }

        /// <summary>
        /// Gets the "close city map" commands.
        /// </summary>
        /// <param name="progress">The users progress.</param>
        /// <returns>The coroutine commands for closing this map.</returns>
        public List<CommandLibrary.CommandDelegate> GetCloseCityMapCommands(UserProgress.ProgressStruct progress)
        {
            List<CommandLibrary.CommandDelegate> commands = new List<CommandLibrary.CommandDelegate>();

            // With no city open there is nothing to close, so the caller gets an empty list.
            if (CurrentCityName == null)
            {
                return commands;
            }

            // These run right away, before any returned command, so no input reaches either map
            // during the transition.
            Activated = false;
            levelMapMenu.Activated = false;
            menuUI.SetUIBlock(true);
            BlockUi = true;

            // The transition runs first, so the map swap in the next command happens while it
            // covers the screen.
            commands.Add(CommandLibrary.Commands.Coroutine(() => PopupManager.Instance.WaitForTransitionIn(TransitionType.Plane)));
            commands.Add(CommandLibrary.Commands.Do(() =>
                {
                    SetActive(true);
                    Activated = true;
                    ScreenObserver.Current = Screens.WorldMap;
                    CurrentCityName = null;
                    levelMapMenu.SetActive(false);
                }));
            commands.Add(CommandLibrary.Commands.Coroutine(PopupManager.Instance.WaitForTransitionOut));

            // Focusing uses the world of the loaded bundle, and it happens now, while the
            // transition still hides the map.
            int worldIndex = GameConfig.Worlds.GetWorldIndex(BundleManager.CurrentWorldData);

            // Only a new unlock adds the scroll-and-unlock sequence; either way input is released
            // last.
            if (progress.NewWorldUnlocked)
            {
                InstantFocus(worldIndex);
                commands.Add(CommandLibrary.Commands.Sequence(GetWorldUnlockCommands(worldIndex).ToArray()));
            }
            else
            {
                InstantFocus(worldIndex);
            }

            commands.Add(CommandLibrary.Commands.Do(() => BlockUi = false));

            return commands;
        }

        private List<CommandLibrary.CommandDelegate> GetWorldUnlockCommands(int worldIndex)
        {
            List<CommandLibrary.CommandDelegate> commands = new List<CommandLibrary.CommandDelegate>();
            // After a 1.5 second pause, the view moves on to the next world.
            commands.Add(CommandLibrary.Commands.WaitForSeconds(NextUnlockMoveDelay));

            // With a next world, the map scrolls to it and plays its sign's unlock. The unlock
            // tutorial also starts if it has not been played. With no next world, the end message
            // is shown instead.
            if (worldIndex + 1 < GameConfig.Worlds.GetWorldCount())
            {
                commands.Add(CommandLibrary.Commands.Coroutine(() => FocusView(worldIndex + 1, AnimationSpeedNextUnlock)));
                commands.AddRange(citySigns[worldIndex + 1].GetUnlockCommands());
                if (!FTUEManager.Instance.HasPlayedFTUE<WorldUnlockedFTUE>())
                {
                    commands.Add(CommandLibrary.Commands.Do(() =>
                    {
                        FTUEManager.Instance.StartFTUE<WorldUnlockedFTUE>(new WorldUnlockedFTUEData{worldButton = citySigns[worldIndex + 1].CityButton});
                    }));
                }
            }
            else
            {
                commands.Add(CommandLibrary.Commands.Do(() =>
                    {
                        PopupManager.Instance.ShowPU(PopupType.Message, OpenFlags.ShowBGRays, new MessageData{messageType = PopupMessageType.Notice, uniqueMessage = ScriptLocalization.Get("pu_message_theEnd")});
                    }));
            }

            return commands;
        }

        protected IEnumerator<CommandLibrary.CommandDelegate> FocusView(int index, float speed)
        {
            // Converts the world index to a scroll position with GetOffset before animating.
            return FocusView(GetOffset(index), speed);
        }

        private void InstantFocus(int index)
        {
            // Jumps with no animation; X is reset to zero together with Y.
            scrollRect.content.anchoredPosition = new Vector2 { y = GetOffset(index) };
        }

        protected IEnumerator<CommandLibrary.CommandDelegate> FocusView(float offset, float speed)
        {
            CommandLibrary.Ref<Vector2> scrollRef = new CommandLibrary.Ref<Vector2>(() => scrollRect.content.anchoredPosition,
                value => scrollRect.content.anchoredPosition = value);

            // Distance is measured from the content's current Y when the enumerator starts, not
            // when it was created.
            float distance = Mathf.Abs(offset - scrollRef.Value.y);
            if (distance > 0)
            {
                // Duration is distance over speed, with a 0.2 second minimum. For example, 750
                // units at 600 per second takes 1.25 s, while 60 units would take 0.1 s and is
                // raised to 0.2 s.
                float time = Mathf.Max(distance / speed, 0.2f);
                yield return CommandLibrary.Commands.ChangeTo(scrollRef, new Vector2 { y = offset }, time, CommandLibrary.Ease.InOutHermite());
            }
            else
            {
                yield return null;
            }
        }

        /// <summary>
        /// Initializes the buttons (city signs).
        /// </summary>
        private void InitButtons()
        {
            Worlds worlds = GameConfig.Worlds;
            // Sized to the configured world count; index i of citySigns matches world i.
            citySigns = new CitySign[worlds.Length];

            // Content height covers the last world's offset, plus a canvas height and a 325 unit
            // margin. For three worlds, GetOffset(2) is -1320, so the height is 1320 + base height
            // + 325.
            float contentHeight = -GetOffset(worlds.Length - 1) + CanvasOrientationSize.y + 325f;
            scrollRect.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentHeight);
            scrollRect.content.anchoredPosition = Vector2.zero;

            for (int index = 0; index < worlds.Length; index++)
            {
                CitySign citySignPrefab = citySignPrefabs.GetCitySign(worlds[index].worldName);
                Assert.IsTrue(citySignPrefab != null, "citySignPrefab != null");
                CitySign citySign = Instantiate(citySignPrefab);

                // Signs sit at y = 750 × index − 180, so each world is 750 units above the one
                // before. Each new sign is moved to first sibling, so later worlds draw behind
                // earlier ones.
                citySign.transform.SetParent(citySignInstantiateParent, false);
                ((RectTransform)citySign.transform).anchoredPosition = new Vector2 { y = -GetOffset(index) };
                citySign.transform.SetAsFirstSibling();

                citySign.Data = GameConfig.Worlds[index].worldName;
                // citySign is declared inside the loop, so each listener captures its own sign.
                citySign.CityButton.onClick.AddListener(() => OnCitySignButtonPressed(citySign));

                citySigns[index] = citySign;
            }

            {
                // The coming-soon marker goes in the slot after the last world, shifted 65 units
                // lower, and drawn behind every sign.
                GameObject comingSoon = Instantiate(comingSoonPrefab);

                comingSoon.transform.SetParent(citySignInstantiateParent, false);
                ((RectTransform)comingSoon.transform).anchoredPosition = new Vector2 { y = -GetOffset(worlds.Length) - 65 };
                comingSoon.transform.SetAsFirstSibling();
            }
        }

        /// <summary>
        /// Called by back button manager, when back button is pressed.
        /// </summary>
        /// <see cref="IBackButtonListener"/>
        public void OnBackButtonPressed()
        {
            // Ignored while input is blocked or the world-unlocked tutorial is running.
            if (BlockUi || FTUEManager.Instance.IsRunningFTUE<WorldUnlockedFTUE>())
            {
                return;
            }

            // Back reopens the city whose bundle is currently loaded.
            OpenCityMap(BundleManager.CurrentWorldName);
        }

        /// <summary>
        /// Called when a city sign / world button (on the world map) was pressed.
        /// </summary>
        /// <param name="citySign">The city sign that was pressed.</param>
        /// <see cref="WorldData"/>
        private void OnCitySignButtonPressed(CitySign citySign)
        {
            if (BlockUi)
            {
                return;
            }

            // A world with no levels shows a notice instead of opening.
            if (GameConfig.Worlds.GetLevelCount(GameConfig.Worlds.GetWorldIndex(citySign.Data)) > 0)
            {
                OpenCityMap(citySign.Data);
            }
            else
            {
                PopupManager.Instance.ShowPU(PopupType.Message, OpenFlags.None,
                    new MessageData {messageType = PopupMessageType.Notice, uniqueMessage = ScriptLocalization.Get("pu_message_lastLevelWon")});
            }
        }

        /// <summary>
        /// Opens the city map with the specified name.
        /// </summary>
        /// <param name="cityName">The name of the city.</param>
        private void OpenCityMap(string cityName)
        {
            Assert.IsFalse(cityName.IsNullOrEmpty(), "cityName.IsNullOrEmpty()");
            // Opening while another city is still open would break this assertion; OnLoadingFailed
            // and the close commands clear the name.
            Assert.IsTrue(CurrentCityName.IsNullOrEmpty(), "currentCityName.IsNullOrEmpty()");

            // All buttons stay blocked until the level map is shown or loading fails;
            // AskForDownload unblocks them only while its popup waits.
            DataFramework.Instance.ButtonBlockManager.BlockButtons(true, ButtonTag.None);

            StopwatchLogger.StartLogging();

            int cityIndex = GameConfig.Worlds.GetWorldIndex(cityName);
            // A fresh load is needed when no world is loaded or a different one is. This only sets
            // the minimum wait: 0.5 s for a load, 0.01 s otherwise.
            bool loadBundles = BundleManager.CurrentWorldData == null || BundleManager.CurrentWorldName != cityName;
            // Both flags are reset for each attempt, so an earlier failure or dismissal does not
            // affect this one.
            downloadDismissed = false;

            UserData.NonPersistent.WorldIndex = cityIndex;
            menuUI.SetUIBlock(true);
            Activated = false;
            CurrentCityName = cityName;
            loadingBundleSucceed = true;

            CommandLibrary.CommandQueue commandQueue = new CommandLibrary.CommandQueue();
            // Order is: transition in, then the bundle update and the minimum wait in parallel.
            // Only if loading succeeded, a half-second pause follows. Then the world map is hidden
            // and the level map is shown, given its data and activated, and buttons are unblocked.
            commandQueue.Enqueue(
                CommandLibrary.Commands.Coroutine(() => PopupManager.Instance.WaitForTransitionIn(TransitionType.Plane)),
                CommandLibrary.Commands.Parallel(
                    CommandLibrary.Commands.Coroutine(() => WaitForBundleUpdate(cityName)),
                    CommandLibrary.Commands.WaitForSeconds(loadBundles ? 0.5f : 0.01f)),
                CommandLibrary.Commands.Require(() => loadingBundleSucceed,
                    CommandLibrary.Commands.WaitForSeconds(0.5f),
                    CommandLibrary.Commands.Do(() =>
                        {
                            SetActive(false);
                            levelMapMenu.SetActive(true);
                            levelMapMenu.WorldData = BundleManager.CurrentWorldData;
                            levelMapMenu.Activated = true;
                            menuUI.SetUIBlock(false);
                            ScreenObserver.Current = Screens.LevelMap;
                            levelMapMenu.LevelMapEntered();
                            menuUI.Transition.TransitionAllIn();
                            DataFramework.Instance.ButtonBlockManager.UnBlockButtons();
                        })));
            // The queue is run as a coroutine on this component, so disabling or destroying it
            // would stop the sequence.
            StartCoroutine(CommandLibrary.CommandQueueExtensions.WaitTillFinished(commandQueue, true));
        }

        private void Awake()
        {
            Assert.IsTrue(citySignPrefabs != null, "citySignPrefabs != null");
            Assert.IsTrue(levelMapMenu != null, "cityMapMenu != null");
            Assert.IsTrue(citySignInstantiateParent != null, "citySignInstantiateParent != null");
            Assert.IsTrue(menuUI != null, "menuUI != null");
            Assert.IsTrue(scrollRect != null, "scrollRect != null");
            Assert.IsTrue(comingSoonPrefab != null, "comingSoonPrefab != null");
            Assert.IsTrue(backButtonBar != null, "backButtonBar != null");
            Assert.IsTrue(graphicRaycaster != null, "graphicRaycaster != null");

            // Awake registers this map as the world map's back button listener.
            DataFramework.Instance.GoogleBackButtonManager.RegisterListener(this, BackButtonListener.WorldMap);
            FocusViewInstantly(DataFramework.Instance.UserData.Progress.CurrentWorld.Index);
            InitButtons();
          
            // Removing before adding keeps a single OnScroll subscription.
            scrollRect.onValueChanged.RemoveListener(OnScroll);
            scrollRect.onValueChanged.AddListener(OnScroll);
        }

        private void OnDestroy()
        {
          scrollRect.onValueChanged.RemoveListener(OnScroll);
        }

        /// <summary>
        /// Called when the scroll position changes.
        /// </summary>
        private void OnScroll(Vector2 pos)
        {
            // Any scroll step larger than 0.001 in normalized position closes an open settings
            // panel without sound.
            if (Mathf.Abs(pos.y - oldScrollY) > ScrollThreshold)
            {
                if (menuUI.SettingsButton.IsOpen)
                {
                    menuUI.SettingsButton.SetSettingsVisibilityNoSound(false);
                }
            }

            // Updated on every event, so only the change since the last event is compared.
            oldScrollY = pos.y;
        }

        private void FocusViewInstantly(int index)
        {
            // Places the world 200 units past its offset, capped at zero. Index 0 gives min(0, 180
            // − 200) = −20; index 1 gives −770.
            scrollRect.content.anchoredPosition = new Vector2 { y = Math.Min(0, GetOffset(index) - 200) };
        }

        private float GetOffset(int index)
        {
            // The result is 180 − 750 × index: 180 for index 0, −570 for index 1, −1320 for index
            // 2.
            int rawOffset = -180;
            for (int i = 0; i < index; ++i)
            {
                rawOffset += 750;
            }
            return -rawOffset;
        }

        private IEnumerator<CommandLibrary.CommandDelegate> WaitForBundleUpdate(string data)
        {
            // The bundle manager receives the download prompt and the failure callback; this
            // coroutine then polls once per frame until it stops loading.
            BundleManager.LoadCityMap(data, AskForDownload, OnLoadingFailed);
            while (BundleManager.IsLoading)
            {
                yield return CommandLibrary.Commands.WaitForFrames(1);
            }
        }

        private IEnumerator AskForDownload()
        {
            // Stays null until the player picks an option, which is what the wait loop below
            // checks.
            bool? downloadAllowed = null;

            YesNoData yesNoData = new YesNoData
            {
                onOption1 = () =>
                {
                    PopupManager.Instance.ClosePU(false);
                    downloadAllowed = true;
                    downloadDismissed = false;
                },
                onOption2 = () =>
                {
                    PopupManager.Instance.ClosePU(false);
                    downloadAllowed = false;
                    downloadDismissed = true;
                },
                locaIdHeader = "pu_downloadRequired_header",
                locaIdText = "pu_downloadRequired_body"
            };
            PopupManager.Instance.ShowPU(PopupType.YesNo, OpenFlags.None, yesNoData);

            // Buttons are unblocked so the popup can be answered, and blocked again once a choice
            // is made.
            DataFramework.Instance.ButtonBlockManager.UnBlockButtons();
            while (!downloadAllowed.HasValue)
            {
                yield return null;
            }
            DataFramework.Instance.ButtonBlockManager.BlockButtons(true, ButtonTag.None);

            // The player's choice is yielded as the coroutine's last value.
            yield return downloadAllowed.Value;
        }

        private void OnLoadingFailed()
        {
            // Undoes what OpenCityMap set up, so the world map is usable again and a new city can
            // be opened.
            menuUI.SetUIBlock(false);
            Activated = true;
            PopupManager.Instance.TransitionOut(null);
            levelMapMenu.ResetWorldData();
            CurrentCityName = null;
            DataFramework.Instance.ButtonBlockManager.UnBlockButtons();
            // Clearing this stops the queued Require step, so the level map is never shown for a
            // failed load.
            loadingBundleSucceed = false;

            // A declined download also ends in failure, but it shows no connection error.
            if (!downloadDismissed)
            {
                PopupManager.Instance.ShowErrorPU(ErrorType.NoInternetConnection);
            }
        }
    }
}
