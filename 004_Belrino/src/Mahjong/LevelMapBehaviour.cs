using System;
using System.Collections.Generic;
using System.Linq;
using CommandLibrary;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    /// <summary>
    /// The city map: shows the current world's map with its level buttons, city gates and landmarks,
    /// opens the play popup for a level, starts the level and plays the progress made when the player
    /// comes back.
    /// </summary>
    public class LevelMapBehaviour : MonoBehaviour, ILevelStartLocation, IBackButtonListener
    {
        #region Serialized Variables
        #pragma warning disable 0649
        [SerializeField]
        private RectTransform content;
        [SerializeField]
        private RectTransform mapParent;
        [SerializeField]
        private GraphicRaycaster graphicRaycaster;
        [SerializeField]
        private WorldMapMenu worldMapMenu;
        [SerializeField]
        private MenuUI menuUI;
        [SerializeField]
        private InterfaceTicketUi ticketUi;
        [SerializeField]
        private CollectionContainer collectionContainer;
        [SerializeField]
        private TMP_FontAsset font;
        [SerializeField]
        private Material lockedTextMaterial;
        [SerializeField]
        private Material textMaterial;
        #pragma warning restore 0649
        #endregion

        #region Private Variables
        private WorldData worldData;
        private GameObject map;
        private LevelButton[] levelButtons = new LevelButton[0];
        private CityGate[] cityGates = new CityGate[0];
        private Landmark[] landmarks = new Landmark[0];
        #endregion

        #region Properties
        private static GameConfigBehaviour GameConfig
        {
            get { return DataFramework.Instance.GameConfig; }
        }

        private static UserDataBehaviour UserData
        {
            get { return DataFramework.Instance.UserData; }
        }

        private static ScreenObserver ScreenObserver
        {
            get { return DataFramework.Instance.ScreenObserver; }
        }

        private static AssetBundleManager BundleManager
        {
            get { return DataFramework.Instance.AssetBundleManager; }
        }

        private static UIContextManager UIContext
        {
            get { return DataFramework.Instance.UiContextManager; }
        }

        private static PopupManager PopupManager
        {
            get { return Mahjong.PopupManager.Instance; }
        }

        private static WorldSetting CurrentWorldProgress
        {
            get { return UserData.Progress.Worlds[UIContext.CurrentWorldIndex]; }
        }

        public event EventHandler LevelMapReady;

        public bool IsLevelMapReady { get; private set; }

        /// <summary>
        /// Input reaches the map only while it is activated.
        /// </summary>
        public bool Activated
        {
            set { graphicRaycaster.enabled = value; }
        }

        public float Width
        {
            set { content.sizeDelta = new Vector2(value, content.sizeDelta.y); }
        }

        /// <summary>
        /// The world shown; a new world builds its map from the loaded city map asset.
        /// </summary>
        public WorldData WorldData
        {
            set
            {
                if (value == worldData && map != null)
                {
                    return;
                }

                worldData = value;
                BuildMap();
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Shows or hides the map; this object stays active so the queues running on it go on.
        /// </summary>
        public void SetActive(bool active)
        {
            content.gameObject.SetActive(active);
        }

        /// <summary>
        /// Forgets the world, so the next world set builds its map again.
        /// </summary>
        public void ResetWorldData()
        {
            worldData = null;
        }

        /// <summary>
        /// After the title: the transition uncovers the map and the start popups follow.
        /// </summary>
        public void AfterFirstLoad()
        {
            PopupManager.TransitionOut();
            // The tournament runs, and shows its status popups, once the map is up.
            DataFramework.Instance.Leaderboard.AllowUpdate = true;
            DataFramework.Instance.Leaderboard.AllowStatusPu = true;
            PopupManager.AutoPopupManager.ShowAutoPopups(AutoPopupStartCondition.AfterAppStart);
        }

        /// <summary>
        /// After the world map opened this city: the transition uncovers the map.
        /// </summary>
        public void LevelMapEntered()
        {
            PopupManager.TransitionOut();
        }

        public void ShowPlayPU(LevelData level, bool isRestarting)
        {
            ShowPlayPU(level, new LevelContext(), isRestarting);
        }

        public void ShowPlayPU(LevelData level, LevelContext context)
        {
            ShowPlayPU(level, context, false);
        }

        /// <summary>
        /// The position of the level's button on the map.
        /// </summary>
        public Vector3 GetButtonPos(int levelIndex)
        {
            return levelButtons[levelIndex].transform.position;
        }

        /// <summary>
        /// The first landmark of the current world that is not claimed yet, -1 when all are.
        /// </summary>
        public int GetCurrentLandmarkIndex()
        {
            var worldLandmarks = CurrentWorldProgress.Landmarks;
            for (int i = 0; i < worldLandmarks.Count; i++)
            {
                if (!worldLandmarks[i].Claimed)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The map's landmark for the world's landmark of that index; they are matched by the stars
        /// they need, as the landmark itself does.
        /// </summary>
        public Landmark GetLandmark(int index)
        {
            var starsNeeded = worldData.Landmarks[index].StarsNeeded;
            return landmarks.First(l => l.Data.StarsNeeded == starsNeeded);
        }

        public void ShowCollection()
        {
            collectionContainer.gameObject.SetActive(true);
        }

        public void CloseCollection()
        {
            collectionContainer.gameObject.SetActive(false);
        }

        /// <summary>
        /// Leaves the game board for the map, then plays the progress and the auto popups of the
        /// result.
        /// </summary>
        public void LeaveLevel(LeaveLevelType leaveType, UserProgress.ProgressStruct progress)
        {
            var queue = new CommandQueue();
            queue.Enqueue(
                Commands.Coroutine(() => PopupManager.WaitForTransitionIn(TransitionType.Plane)),
                Commands.Coroutine(MahjongSceneManager.WaitForUnloaded),
                Commands.Do(() =>
                {
                    SetActive(true);
                    menuUI.Transition.TransitionAllIn();
                    ScreenObserver.Current = Screens.LevelMap;
                }),
                Commands.Coroutine(PopupManager.WaitForTransitionOut),
                Commands.Do(() =>
                {
                    ApplyProgress(progress, leaveType);
                    if (leaveType == LeaveLevelType.Win)
                    {
                        PopupManager.AutoPopupManager.ShowAutoPopups(AutoPopupStartCondition.AfterWin);
                    }
                    else if (leaveType == LeaveLevelType.Lose || leaveType == LeaveLevelType.AbortNoMoves)
                    {
                        PopupManager.AutoPopupManager.ShowAutoPopups(AutoPopupStartCondition.AfterFail);
                    }
                }));
            StartCoroutine(queue.WaitTillFinished());
        }

        /// <summary>
        /// Plays the progress on the map: a claimed landmark is revealed, an opened gate's ticket
        /// plays, the next level's button unlocks, and a new world returns to the world map for its
        /// unlock. Input on the map waits until it is done.
        /// </summary>
        public void ApplyProgress(UserProgress.ProgressStruct progress, LeaveLevelType leaveType)
        {
            var commands = new List<CommandDelegate>();

            if (progress.HasLandmarkProgress)
            {
                commands.AddRange(GetLandmarkCommands(progress.UnlockedLandmarkIndex));
            }

            if (progress.HasGateProgress)
            {
                commands.AddRange(GetGateCommands(cityGates[progress.UnlockedGateIndex]));
            }

            if (progress.NewWorldUnlocked)
            {
                commands.AddRange(worldMapMenu.GetCloseCityMapCommands(progress));
            }
            else if (progress.NewLevelUnlocked)
            {
                var current = CurrentWorldProgress.CurrentLevel;
                var button = levelButtons.FirstOrDefault(b => b.Data.WorldLevelIndex.levelIndex == current.Index);
                if (button != null)
                {
                    commands.Add(button.GetUnlockAnimationCommand());
                }
                commands.Add(Commands.Do(() => PopupManager.EnqueueUiBlockingCommands(StartReachedLevelFTUE())));
            }

            if (commands.Count == 0)
            {
                return;
            }

            PopupManager.AddCommandBlocker(true, UiBlocker.LevelMapBlockingQueue);
            Activated = false;
            commands.Add(Commands.Do(() =>
            {
                Activated = true;
                PopupManager.AddCommandBlocker(false, UiBlocker.LevelMapBlockingQueue);
            }));

            var queue = new CommandQueue();
            queue.Enqueue(commands.ToArray());
            StartCoroutine(queue.WaitTillFinished());

            // The claimed landmark reaches the server with the next progress sync, started here.
            if (progress.HasLandmarkProgress)
            {
                UserData.SyncProgress();
            }
        }

        /// <summary>
        /// The back button returns to the world map while the map is shown.
        /// </summary>
        public GoogleBackButtonState OnGoogleBackButtonPressed()
        {
            if (!content.gameObject.activeInHierarchy || ScreenObserver.Current != Screens.LevelMap)
            {
                return GoogleBackButtonState.Dismissed;
            }

            OnWorldMapButton();
            return GoogleBackButtonState.Claimed;
        }

        /// <summary>
        /// Returns to the world map.
        /// </summary>
        public void OnWorldMapButton()
        {
            var queue = new CommandQueue();
            queue.Enqueue(worldMapMenu.GetCloseCityMapCommands(new UserProgress.ProgressStruct()).ToArray());
            StartCoroutine(queue.WaitTillFinished());
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// With no hearts left the hearts popup opens instead, carrying the play data on.
        /// </summary>
        private void ShowPlayPU(LevelData level, LevelContext context, bool isRestarting)
        {
            var playPuData = new PlayPUData
            {
                level = level,
                levelNumber = level.AbsoluteLevelNumber.ToString(),
                isHard = level.IsHard,
                levelContext = context,
                isRestarting = isRestarting,
                onPlay = StartLevel
            };

            if (UserData.Consumables.Hearts > 0)
            {
                PopupManager.ShowPU(PopupType.Play, OpenFlags.None, playPuData);
            }
            else
            {
                PopupManager.ShowPU(PopupType.NewHearts, OpenFlags.None, new HeartsPuData
                {
                    playPuData = playPuData,
                    levelStarter = this
                });
            }
        }

        /// <summary>
        /// Covers the map, loads the game scene, starts the level on its game controller and
        /// uncovers the board.
        /// </summary>
        private void StartLevel(LevelData level, LevelContext context)
        {
            var queue = new CommandQueue();
            queue.Enqueue(
                Commands.Coroutine(() => PopupManager.WaitForTransitionIn(TransitionType.Plane)),
                Commands.Coroutine(MahjongSceneManager.WaitForLoaded),
                Commands.Do(() =>
                {
                    SetActive(false);
                    menuUI.Transition.TransitionAllOut(true);
                    ScreenObserver.Current = Screens.GameBoard;
                    MahjongSceneManager.Instance.GameController.StartLevel(level, context);
                }),
                Commands.Coroutine(PopupManager.WaitForTransitionOut));
            StartCoroutine(queue.WaitTillFinished());
        }

        /// <summary>
        /// Starts the map tutorial bound to the level reached, at the bottom bar's button it leads to: the profile
        /// tutorial at the social page's, the tile sets tutorial at the tile sets page's. Queued behind the map's
        /// open popups and running tutorials.
        /// </summary>
        private IEnumerator<CommandDelegate> StartReachedLevelFTUE()
        {
            var ftue = FTUEManager.Instance;
            var reached = UserData.Progress.Max;
            if (ftue.HasLevelBoundFTUE<ProfileFTUE>(reached))
            {
                ftue.StartFTUE<ProfileFTUE>(new ProfileFTUEData { socialButton = BottomUi.Instance.SocialButton });
            }
            else if (ftue.HasLevelBoundFTUE<TilesetsFTUE>(reached))
            {
                ftue.StartFTUE<TilesetsFTUE>(new TilesetsFTUEData { tilesetButton = menuUI.TilesetsButton });
            }
            yield break;
        }

        /// <summary>
        /// Claims the landmark, reveals it on the map and gives its gift when one is configured.
        /// </summary>
        private List<CommandDelegate> GetLandmarkCommands(int landmarkIndex)
        {
            var commands = new List<CommandDelegate>();
            var worldIndex = UIContext.CurrentWorldIndex;

            CurrentWorldProgress.Landmarks[landmarkIndex].Claimed = true;

            commands.Add(GetLandmark(landmarkIndex).GetShowLandmardEffectCommands());

            var landmarkGifts = GameConfig.UI.landmarks;
            if (worldIndex < landmarkGifts.Count && landmarkIndex < landmarkGifts[worldIndex].productIds.Count)
            {
                var product = GameConfig.GameConfiguration.GetProductById(landmarkGifts[worldIndex].productIds[landmarkIndex]);
                bool giftOpen = true;
                commands.Add(Commands.Do(() =>
                {
                    var popup = PopupManager.ShowPU(PopupType.GiftEffect, OpenFlags.None, new GiftEffectData
                    {
                        gift = new GiftData { giftType = GiftType.LandmarkFixed, goods = product.goods, productId = product.id },
                        trackingType = GoodAquiredTracking.Landmark,
                        onClose = () => giftOpen = false
                    });
                    giftOpen = popup != null;
                }));
                commands.Add(Commands.Coroutine(() => WaitWhile(() => giftOpen)));
            }

            return commands;
        }

        /// <summary>
        /// The gate's ticket flies from the ticket panel to the middle of the screen; once the player
        /// closes it, the gate shows its ticket.
        /// </summary>
        private List<CommandDelegate> GetGateCommands(CityGate gate)
        {
            bool ticketShown = true;
            return new List<CommandDelegate>
            {
                Commands.Do(() =>
                {
                    gate.SetActiveAnimationMode(true);
                    ticketUi.ShowOpenAnimation();
                    var ticketEffect = (TicketEffect)PopupManager.ShowPU(PopupType.TicketEffect);
                    ticketEffect.PassTicket(ticketUi.Ticket.gameObject, ticketUi.Ticket.transform.position, () =>
                    {
                        ticketUi.SetActiveTicketAnimationMode(false);
                        gate.SetActiveAnimationMode(false);
                        ticketShown = false;
                    });
                }),
                Commands.Coroutine(() => WaitWhile(() => ticketShown))
            };
        }

        private static IEnumerator<CommandDelegate> WaitWhile(Func<bool> condition)
        {
            while (condition())
            {
                yield return Commands.WaitForFrames(1);
            }
        }

        /// <summary>
        /// Replaces the map by a copy of the world's city map asset and sets up its level buttons,
        /// city gates and landmarks, in the order the map holds them.
        /// </summary>
        private void BuildMap()
        {
            IsLevelMapReady = false;
            if (map != null)
            {
                Destroy(map);
                map = null;
            }

            if (worldData == null)
            {
                return;
            }

            map = Instantiate(BundleManager.CurrentCityMap, mapParent, false);

            var worldIndex = GameConfig.Worlds.GetWorldIndex(worldData);
            var citySign = worldMapMenu.GetCurrentCitySign();

            levelButtons = map.GetComponentsInChildren<LevelButton>(true);
            Assert.IsTrue(levelButtons.Length == worldData.Levels.Length, "levelButtons.Length == worldData.Levels.Length");
            for (int i = 0; i < levelButtons.Length; i++)
            {
                levelButtons[i].InjectReference(this, worldData.Levels[i], font, lockedTextMaterial, textMaterial);
                levelButtons[i].Data = worldData.Levels[i];
            }

            cityGates = map.GetComponentsInChildren<CityGate>(true);
            for (uint i = 0; i < cityGates.Length; i++)
            {
                cityGates[i].Init(worldIndex, i, ticketUi);
            }

            landmarks = map.GetComponentsInChildren<Landmark>(true);
            foreach (var landmark in landmarks)
            {
                landmark.CitySign = citySign;
            }

            IsLevelMapReady = true;
            if (LevelMapReady != null)
            {
                LevelMapReady(this, EventArgs.Empty);
            }
        }
        #endregion

        #region MonoBehaviour Methods
        private void Awake()
        {
            Assert.IsTrue(content != null, "content != null");
            Assert.IsTrue(mapParent != null, "mapParent != null");
            Assert.IsTrue(graphicRaycaster != null, "graphicRaycaster != null");
            Assert.IsTrue(worldMapMenu != null, "worldMapMenu != null");
            Assert.IsTrue(menuUI != null, "menuUI != null");
            Assert.IsTrue(ticketUi != null, "ticketUi != null");
            Assert.IsTrue(collectionContainer != null, "collectionContainer != null");

            DataFramework.Instance.GoogleBackButtonManager.RegisterListener(this, BackButtonListener.LevelMap);
            // The collection shows only when asked for.
            CloseCollection();
        }

        private void OnDestroy()
        {
            if (!DataFramework.IsNull)
            {
                DataFramework.Instance.GoogleBackButtonManager.RemoveListener(BackButtonListener.LevelMap);
            }
        }
        #endregion
    }
}
