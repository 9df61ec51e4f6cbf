/*
 * Drives one level's button on the map: locked or unlocked art, golden and blue stars, a goal icon
 * from the level's goal kinds, and a highlight for levels with unclaimed collectables.
 * InjectReference must run before Data is set, because setting Data calls OnSettingsChanged, whose
 * UpdateCollectables reads the level stored by InjectReference. Setting Data records the world and
 * level indices, picks the goal sprite and subscribes OnSettingsChanged to progress changes, which
 * refreshes stars, lock state, interactability and collectables from user progress.
 * GetUnlockAnimationCommand returns a cross-fade and bounce from locked to active art, during
 * which lock-state changes leave the art alone.
 */
namespace Belrino.Mahjong
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CommandLibrary;
    using TMPro;
    using UnityEngine;
    using UnityEngine.Assertions;
    using UnityEngine.UI;

    public class LevelButton : MonoBehaviour
    {
        [SerializeField]
        private GameObject lockedGo;

        [SerializeField]
        private GameObject activeGo;

        [SerializeField]
        private TextMeshPro lockedLevelNumberText;

        [SerializeField]
        private GameObject hardButton;

        [SerializeField]
        private GameObject normalButton;

        [SerializeField]
        private GameObject[] starImages;

        [SerializeField]
        private GameObject blueStarBar;

        [SerializeField]
        private GameObject[] blueStarImages;

        [SerializeField]
        private Button button;

        [SerializeField]
        private TextMeshPro levelNumberText;

        [SerializeField]
        private Transform avatarAnchor;

        [SerializeField]
        private SpriteRenderer goal;

        [SerializeField]
        private Sprite GoalSprite_Tiles;

        [SerializeField]
        private Sprite GoalSprite_Teddy;

        [SerializeField]
        private Sprite GoalSprite_Teddy_Gold;

        [SerializeField]
        private Sprite GoalSprite_Teddy_Trunk;

        [SerializeField]
        private Sprite GoalSprite_Teddy_Time;

        [SerializeField]
        private Sprite GoalSprite_Teddy_Gold_Trunk;

        [SerializeField]
        private Sprite GoalSprite_Teddy_Gold_Time;

        [SerializeField]
        private Sprite GoalSprite_Teddy_Gold_Trunk_Time;

        [SerializeField]
        private Sprite GoalSprite_Gold;

        [SerializeField]
        private Sprite GoalSprite_Gold_Trunk;

        [SerializeField]
        private Sprite GoalSprite_Gold_Time;

        [SerializeField]
        private Sprite GoalSprite_Gold_Trunk_Time;

        [SerializeField]
        private Sprite GoalSprite_Trunk;

        [SerializeField]
        private Sprite GoalSprite_Trunk_Time;

        [SerializeField]
        private Sprite GoalSprite_Time;

        [SerializeField]
        private SpriteRenderer highlight;

        /// <summary>
        /// Set by InjectReference; the click handler uses it to open the play popup.
        /// </summary>
        private LevelMapBehaviour levelMap;

        /// <summary>
        /// Set through Data; the level displayed and handed to the play popup.
        /// </summary>
        private LevelData levelData;

        /// <summary>
        /// Position of the level within its world, looked up when Data is set; with worldIndex it
        /// selects this level's saved state.
        /// </summary>
        private int levelIndex;

        /// <summary>
        /// Blocks repeat clicks until the queued popup step has run.
        /// </summary>
        private bool buttonPressed;

        private int worldIndex;

        /// <summary>
        /// Set by InjectReference, apart from levelData; UpdateCollectables reads its world and
        /// level indices.
        /// </summary>
        private LevelData level;

        /// <summary>
        /// Computed by UpdateCollectables and read by SetActiveHighlightForCollectibles.
        /// </summary>
        private bool hasUncollectedCollectables;

        /// <summary>
        /// True while the unlock animation runs; the Unlocked setter then leaves lockedGo and
        /// activeGo as they are.
        /// </summary>
        private bool animationMode;

        private bool unlocked;

        /// <summary>
        /// These accessors go through DataFramework.Instance on every read, so they need the
        /// framework to exist.
        /// </summary>
        private static LeaderboardBehaviour Leaderboard
        {
            get { return DataFramework.Instance.Leaderboard; }
        }

        public bool Highlighted { get; set; }

        private static UIContextManager UIContext
        {
            get { return DataFramework.Instance.UiContextManager; }
        }

        protected static GameConfigBehaviour GameConfig
        {
            get { return DataFramework.Instance.GameConfig; }
        }

        protected static UserDataBehaviour UserData
        {
            get { return DataFramework.Instance.UserData; }
        }

        /// <summary>
        /// Asks the current world which collectables this level can award and flags the button if
        /// any is still unclaimed in the player's progress for this level's world; an empty list
        /// gives false.
        /// </summary>
        public void UpdateCollectables()
        {
            var world = DataFramework.Instance.AssetBundleManager.CurrentWorldData;
            var collectables = world.AcquirableCollectables(level.WorldLevelIndex.levelIndex);
            hasUncollectedCollectables = collectables.Any(c => !UserData.Progress.Worlds[level.WorldLevelIndex.worldIndex].Collection.Collectables[c].Claimed);
        }

        /// <summary>
        /// Write-only; puts the same number into both the locked and the active text.
        /// </summary>
        public int LevelNumber
        {
            set
            {
                lockedLevelNumberText.text = value.ToString();
                levelNumberText.text = value.ToString();
            }
        }

        public Transform AvatarAnchor
        {
            get
            {
                return this.avatarAnchor;
            }
        }

        private static float FBParallaxSpeed
        {
            get
            {
                return 1.2f;
            }
        }

        private static Vector3 FBScale
        {
            get
            {
                return Vector3.one;
            }
        }

        public bool Interactable
        {
            get
            {
                return this.button.interactable;
            }
            set
            {
                this.button.interactable = value;
            }
        }

        /// <summary>
        /// Setting it needs Data to have been set, since UpdateBlueStarBar reads levelData.
        /// </summary>
        private bool Unlocked
        {
            get
            {
                return this.unlocked;
            }
            set
            {
                Assert.IsTrue(this.levelData != null, "levelData != null");

                this.unlocked = value;
                // In animation mode both objects stay active so they can cross-fade; the animation
                // hides lockedGo itself when it ends.
                if (!this.animationMode)
                {
                    this.lockedGo.SetActive(!value);
                    this.activeGo.SetActive(value);
                }

                // Re-evaluated on every set, because the bar depends on the unlocked state.
                this.UpdateBlueStarBar(Leaderboard.CanParticipate);
            }
        }

        public void UpdateBlueStarBar(bool canParticipate)
        {
            // Shown only when the level number is strictly above the leaderboard minimum, the
            // level is unlocked and the player can take part; with minLevel 10, level 10 gets no
            // bar and level 11 can.
            var shouldBeDisplayed = this.levelData.AbsoluteLevelNumber > GameConfig.GameConfiguration.ui.leaderboards.minLevel
                && this.Unlocked && canParticipate;

            // Toggles only when the state actually differs.
            if (this.blueStarBar.activeSelf != shouldBeDisplayed)
            {
                this.blueStarBar.gameObject.SetActive(shouldBeDisplayed);
            }
        }

        public GameObject[] StarImages
        {
            get { return this.starImages; }
        }

        public GameObject[] BlueStarImages
        {
            get
            {
                // Null while the bar is hidden, so callers must check the result.
                return this.blueStarBar.activeSelf ? this.blueStarImages : null;
            }
        }

        /// <summary>
        /// Keeps a highlight that is already on; otherwise highlights only unlocked levels with
        /// unclaimed collectables. Either way the button ends up clickable only when highlighted.
        /// </summary>
        public void SetActiveHighlightForCollectibles()
        {
            if (!this.Highlighted)
            {
                this.Highlighted = this.hasUncollectedCollectables && this.Unlocked;
                this.highlight.enabled = this.Highlighted;
            }

            this.Interactable = this.Highlighted;
        }

        /// <summary>
        /// Sets the flag and the highlight sprite together, replacing any earlier highlight state.
        /// </summary>
        public void SetActiveHighlight(bool active)
        {
            this.Highlighted = active;
            this.highlight.enabled = active;
            this.Interactable = this.Highlighted || !active;
        }

        /// <summary>
        /// This level's saved state, located with the indices captured when Data was set; reading
        /// it before then uses index 0 for both.
        /// </summary>
        private LevelSetting LevelSetting
        {
            get
            {
                var world = UserData.Progress.Worlds[this.worldIndex];
                var levelSetting = world.Levels[this.levelIndex];
                return levelSetting;
            }
        }

        /// <summary>
        /// The world's current level, which need not be the level of this button.
        /// </summary>
        private LevelSetting CurrentLevelSetting
        {
            get
            {
                var world = UserData.Progress.Worlds[this.worldIndex];
                return world.CurrentLevel;
            }
        }

        public LevelData Data
        {
            get
            {
                return levelData;
            }
            set
            {
                // Assigned first because the following lines and SetGoals read it.
                this.levelData = value;

                // The world index comes from the UI context at assignment time, not from the
                // level, so Data is meant to be set while that world is current.
                this.worldIndex = UIContext.CurrentWorldIndex;
                this.levelIndex = UIContext.CurrentWorldData.GetLevelIndex(value);
                this.LevelNumber = this.levelData.AbsoluteLevelNumber;

                this.hardButton.SetActive(value.IsHard);
                this.normalButton.SetActive(!value.IsHard);
                
                SetGoals();

                // Removing before adding keeps a single handler when Data is set more than once.
                UserData.ProgressChanged -= this.OnSettingsChanged;
                UserData.ProgressChanged += this.OnSettingsChanged;
                // Applies the current progress at once rather than waiting for the next change
                // event.
                OnSettingsChanged(null);
            }
        }

        /// <summary>
        /// Stores the map and level, hides the highlight, and gives both number texts one font with
        /// separate materials for the locked and active looks.
        /// </summary>
        public void InjectReference(LevelMapBehaviour levelMap, LevelData level, TMP_FontAsset font, Material lockedTextMaterial, Material textMaterial)
        {
            Assert.IsTrue(levelMap != null, "mapMenu != null");

            this.level = level;
            this.levelMap = levelMap;
            this.highlight.enabled = false;

            this.lockedLevelNumberText.font = font;
            this.lockedLevelNumberText.fontSharedMaterial = lockedTextMaterial;

            this.levelNumberText.font = font;
            this.levelNumberText.fontSharedMaterial = textMaterial;
        }

        /// <summary>
        /// Makes both objects visible and enters animation mode immediately, but the returned
        /// command performs the transition only when run; until it finishes, Unlocked no longer
        /// touches the two objects.
        /// </summary>
        public CommandLibrary.CommandDelegate GetUnlockAnimationCommand()
        {
            activeGo.SetActive(true);
            lockedGo.SetActive(true);
            this.animationMode = true;

            SpriteRenderer[] spriteRenderesActive = activeGo.GetComponentsInChildren<SpriteRenderer>(true);
            SpriteRenderer[] spriteRenderesLocked = lockedGo.GetComponentsInChildren<SpriteRenderer>(true);
            // Each fader reads its current alpha from the first renderer, so each object needs at
            // least one SpriteRenderer under it.
            Assert.IsTrue(spriteRenderesActive.Length > 0, "spriteRenderesActive.Length > 0");
            Assert.IsTrue(spriteRenderesLocked.Length > 0, "spriteRenderesLocked.Length > 0");
            // Wraps the alpha of every renderer under activeGo plus the active number text as one
            // value, so ChangeTo can tween them together.
            var readerFadeOutActiveGO = new Ref<float>(() => spriteRenderesActive[0].color.a, val =>
            {
                foreach (SpriteRenderer sr in spriteRenderesActive)
                {
                    Color col = sr.color;
                    col.a = val;
                    sr.color = col;
                }
                this.levelNumberText.alpha = val;
            });

            var readerFadeOutLockedGo = new Ref<float>(() => spriteRenderesLocked[0].color.a, val =>
            {
                foreach (SpriteRenderer sr in spriteRenderesLocked)
                {
                    Color col = sr.color;
                    col.a = val;
                    sr.color = col;
                }
                this.lockedLevelNumberText.alpha = val;
            });
            // Start state: active art transparent and locked art opaque, so the first step
            // cross-fades them.
            readerFadeOutActiveGO.Value = 0;
            readerFadeOutLockedGo.Value = 1;

            // First both objects scale toward 1.2 over 0.13 while the active art fades in and the
            // locked art out; then both bounce back to 1 over 0.4, after which lockedGo is hidden
            // and animation mode ends.
            return
                Commands.Sequence(
                    Commands.Parallel(
                        Commands.ScaleTo(this.lockedGo, 1.2f, 0.13f, Ease.OutSin()),
                        Commands.ScaleTo(this.activeGo, 1.2f, 0.13f, Ease.OutSin()),
                        Commands.ChangeTo(readerFadeOutActiveGO, 1, 0.13f, Ease.OutSin()),
                        Commands.ChangeTo(readerFadeOutLockedGo, 0, 0.13f, Ease.OutSin())
                    ),
                    Commands.Parallel(
                        Commands.ScaleTo(this.lockedGo, 1.0f, 0.4f, Ease.OutBounce()),
                        Commands.ScaleTo(this.activeGo, 1.0f, 0.4f, Ease.OutBounce())),
                    Commands.Do(() => this.lockedGo.SetActive(false)),
                    Commands.Do(() => this.animationMode = false)
                );
        }

        /// <summary>
        /// Ignores the dictionary and reloads everything from this level's saved state; runs on
        /// each progress change and once when Data is set.
        /// </summary>
        private void OnSettingsChanged(Dictionary<string, string> dict)
        {
            this.SetStarScore(this.LevelSetting.StarCount, this.LevelSetting.RedStarCount);
            this.Unlocked = this.LevelSetting.Unlocked;
            this.Interactable = this.LevelSetting.Unlocked;
            this.UpdateCollectables();
        }

        /// <summary>
        /// Chooses the goal icon from which goal counts are positive, trying larger combinations
        /// first; teddy, trunk and time without gold matches Teddy_Trunk, since that test comes
        /// before Teddy_Time. With no positive count the sprite stays as it was.
        /// </summary>
        private void SetGoals()
        {
            var isTeddy = this.levelData.GoalDefinition.TeddyTilesToClear > 0;
            var isGold = this.levelData.GoalDefinition.GoldenTilesToClear > 0;
            var isTrunk = this.levelData.GoalDefinition.TrunksToPack > 0;
            var isTime = this.levelData.GoalDefinition.TimedSecondsToClear > 0;

            if (isTeddy && isGold && isTrunk && isTime) { this.goal.sprite = this.GoalSprite_Teddy_Gold_Trunk_Time; }
            else if (isTeddy && isGold && isTrunk) { this.goal.sprite = this.GoalSprite_Teddy_Gold_Trunk; }
            else if (isTeddy && isGold && isTime) { this.goal.sprite = this.GoalSprite_Teddy_Gold_Time; }
            else if (isTeddy && isGold) { this.goal.sprite = this.GoalSprite_Teddy_Gold; }
            else if (isTeddy && isTrunk) { this.goal.sprite = this.GoalSprite_Teddy_Trunk; }
            else if (isTeddy && isTime) { this.goal.sprite = this.GoalSprite_Teddy_Time; }
            else if (isTeddy) { this.goal.sprite = this.GoalSprite_Teddy; }
            else if (isGold && isTrunk && isTime) { this.goal.sprite = this.GoalSprite_Gold_Trunk_Time; }
            else if (isGold && isTrunk) { this.goal.sprite = this.GoalSprite_Gold_Trunk; }
            else if (isGold && isTime) { this.goal.sprite = this.GoalSprite_Gold_Time; }
            else if (isGold) { this.goal.sprite = this.GoalSprite_Gold; }
            else if (isTrunk && isTime) { this.goal.sprite = this.GoalSprite_Trunk_Time; }
            else if (isTrunk) { this.goal.sprite = this.GoalSprite_Trunk; }
            else if (isTime) { this.goal.sprite = this.GoalSprite_Time; }
        }

        /// <summary>
        /// Shows the first goldenStars of the star objects and the first redStars of the blue ones;
        /// 2 and 1 turn on stars 0 and 1 and blue star 0. Red stars may not exceed golden ones.
        /// </summary>
        private void SetStarScore(int goldenStars, int redStars)
        {
            Assert.IsTrue(goldenStars <= this.starImages.Length, "goldenStars <= starImages.Length");
            Assert.IsTrue(redStars <= this.blueStarImages.Length, "redStars <= redStarImages.Length");
            Assert.IsTrue(redStars <= goldenStars, "redStars <= goldenStars");

            for (int i = 0; i < this.starImages.Length; ++i)
            {
                this.starImages[i].SetActive(i < goldenStars);
            }

            for (int i = 0; i < this.blueStarImages.Length; ++i)
            {
                this.blueStarImages[i].SetActive(i < redStars);
            }
        }

        /// <summary>
        /// Checks the inspector wiring: required objects set, exactly three star and three
        /// blue-star objects, and each goal sprite assigned.
        /// </summary>
        private void Awake()
        {
            Assert.IsTrue(this.lockedGo != null, "lockedGo != null");
            Assert.IsTrue(this.activeGo != null, "activeGo != null");
            Assert.IsTrue(this.lockedLevelNumberText != null, "lockedLevelNumberText != null");
            Assert.IsTrue(this.hardButton != null, "hardButton != null");
            Assert.IsTrue(this.normalButton != null, "normalButton != null");
            Assert.IsTrue(this.blueStarBar != null, "blueStarBar != null");
            Assert.IsTrue(this.button != null, "button != null");
            Assert.IsTrue(this.levelNumberText != null, "levelNumberText != null");
            Assert.IsTrue(this.avatarAnchor != null, "avatarAnchor != null");

            Assert.IsTrue(this.starImages.Length == 3, "starImages.Length == 3");
            Assert.IsTrue(this.blueStarImages.Length == 3, "blueStarImages.Length == 3");

            Assert.IsTrue(GoalSprite_Tiles != null, "GoalSprite_Tiles != null");
            Assert.IsTrue(GoalSprite_Teddy != null, "GoalSprite_Teddy != null");
            Assert.IsTrue(GoalSprite_Teddy_Gold != null, "GoalSprite_Teddy_Gold != null");
            Assert.IsTrue(GoalSprite_Teddy_Trunk != null, "GoalSprite_Teddy_Trunk != null");
            Assert.IsTrue(GoalSprite_Teddy_Time != null, "GoalSprite_Teddy_Time != null");
            Assert.IsTrue(GoalSprite_Teddy_Gold_Trunk != null, "GoalSprite_Teddy_Gold_Trunk != null");
            Assert.IsTrue(GoalSprite_Teddy_Gold_Time != null, "GoalSprite_Teddy_Gold_Time != null");
            Assert.IsTrue(GoalSprite_Teddy_Gold_Trunk_Time != null, "GoalSprite_Teddy_Gold_Trunk_Time != null");
            Assert.IsTrue(GoalSprite_Gold != null, "GoalSprite_Gold != null");
            Assert.IsTrue(GoalSprite_Gold_Trunk != null, "GoalSprite_Gold_Trunk != null");
            Assert.IsTrue(GoalSprite_Gold_Time != null, "GoalSprite_Gold_Time != null");
            Assert.IsTrue(GoalSprite_Gold_Trunk_Time != null, "GoalSprite_Gold_Trunk_Time != null");
            Assert.IsTrue(GoalSprite_Trunk != null, "GoalSprite_Trunk != null");
            Assert.IsTrue(GoalSprite_Trunk_Time != null, "GoalSprite_Trunk_Time != null");
            Assert.IsTrue(GoalSprite_Time != null, "GoalSprite_Time != null");
        }

        private void Start()
        {
            Assert.IsTrue(this.button != null, "button != null");
            this.button.onClick.AddListener(this.OnSelectionPressed);
        }

        /// <summary>
        /// Ignores clicks while one is pending, waits one frame, opens the play popup for this
        /// level, then clears the guard.
        /// </summary>
        private void OnSelectionPressed()
        {
            if (!this.buttonPressed)
            {
                this.buttonPressed = true;

                CommandQueue queue = new CommandQueue();
                queue.Enqueue(Commands.WaitForFrames(1));

                queue.Enqueue(Commands.Do(() =>
                {
                    levelMap.ShowPlayPU(this.levelData, false);
                }));
                queue.Enqueue(Commands.Do(() =>
                {
                    this.buttonPressed = false;
                }));

                // Runs as a coroutine on this component, so the queued steps are tied to this
                // object's lifetime.
                this.StartCoroutine(queue.WaitTillFinished(true));
            }
        }

        private void OnDestroy()
        {
            // Unsubscribes only while the framework still exists, since UserData is read through
            // DataFramework.Instance.
            if (!DataFramework.IsNull)
            {
                UserData.ProgressChanged -= this.OnSettingsChanged;
            }
        }
    }
}
