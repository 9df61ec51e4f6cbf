/*
 * Places the tags of friends at one world and level index into one of several horizontal layouts.
 * On the level map they go into the top or bottom layout when the index lies in another world, or
 * into a level layout that Init creates beside the level's button; on other maps they go into the
 * world layout. Init must run first, and UpdatePosition must set a current layout before
 * AddFriend. Top and bottom fold state and arrows are static, shared by all instances, while the
 * level fold state is per instance. Update swaps the level layout for top or bottom as the button
 * scrolls.
 */
namespace Belrino.Mahjong
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using CommandLibrary;
    using Belrino.Extension;
    using UnityEngine;
    using UnityEngine.Assertions;
    using UnityEngine.UI;

    /// <summary>
    /// The Class FBCollection.
    /// </summary>
    public class FBCollection : MonoBehaviour
    {
        /// <summary>
        /// Is the level fold-out open?
        /// </summary>
        private bool levelFoldedOut;

        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <value>The index.</value>
        public WorldLevelIndex Index { get; private set; }

        /// <summary>
        /// The dog tag prefab.
        /// </summary>
        [SerializeField]
        private FBTag dogTagPrefab;

        /// <summary>
        /// The arrow prefab.
        /// </summary>
        [SerializeField]
        private Image arrowPrefab;

        /// <summary>
        /// The top layout.
        /// </summary>
        private HorizontalLayoutGroup topLayout;

        /// <summary>
        /// The bottom layout.
        /// </summary>
        private HorizontalLayoutGroup bottomLayout;

        /// <summary>
        /// The world level layout.
        /// </summary>
        private HorizontalLayoutGroup worldLayout;

        /// <summary>
        /// The level level layout.
        /// </summary>
        private HorizontalLayoutGroup levelLayout;

        /// <summary>
        /// The visibility checker.
        /// </summary>
        private MaxFriendsComponent[] visibilityChecker;

        /// <summary>
        /// The top fold out.
        /// </summary>
        private static bool TopFoldedOut;

        /// <summary>
        /// The bottom fold out.
        /// </summary>
        private static bool BottomFoldedOut;

        /// <summary>
        /// The top arrow.
        /// </summary>
        private static Image topArrow;

        /// <summary>
        /// The bottom arrow.
        /// </summary>
        private static Image bottomArrow;

        /// <summary>
        /// The level arow.
        /// </summary>
        private Image levelArrow;

        /// <summary>
        /// The level anchor.
        /// </summary>
        private Transform levelAnchor;

        /// <summary>
        /// The level map.
        /// </summary>
        private LevelMapBehaviour levelMap;

        /// <summary>
        /// The button position top.
        /// </summary>
        private static readonly float ButtonPositionTop = 12;

        /// <summary>
        /// The button position bottom.
        /// </summary>
        private static readonly float ButtonPositionBottom = -14;

        /// <summary>
        /// The friend collection level positions.
        /// </summary>
        public enum FBCollectionLevelPosition
        {
            /// <summary>
            /// None is the position on maps other than the level map: FoldedOut reads false and
            /// ignores writes, and both spacings are 0.
            /// </summary>
            None,
            Top,
            Bottom,
            /// <summary>
            /// Left and Right both use this collection's own level layout and differ only in arrow
            /// rotation, offsets and the sign of the spacings.
            /// </summary>
            Left,
            Right
        }

        /// <summary>
        /// The current layout.
        /// </summary>
        private HorizontalLayoutGroup currentLayout;

        /// <summary>
        /// The position.
        /// </summary>
        private FBCollectionLevelPosition position;

        /// <summary>
        /// Is a repaint of this friend collection pending?
        /// </summary>
        private bool dirty;

        /// <summary>
        /// Get or set the folded out state.
        /// </summary>
        /// <value><c>true</c> if folded out; otherwise, <c>false</c>.</value>
        private bool FoldedOut
        {
            get
            {
                // Top and Bottom read the static flags, so every collection shown there shares one
                // fold state; Left and Right read this instance's flag.
                switch (this.Position)
                {
                    case FBCollectionLevelPosition.Bottom:
                        return BottomFoldedOut;
                    case FBCollectionLevelPosition.Top:
                        return TopFoldedOut;
                    case FBCollectionLevelPosition.Left:
                    case FBCollectionLevelPosition.Right:
                        return this.levelFoldedOut;
                }
                return false;
            }
            set
            {
                // For None the write is dropped.
                switch (this.Position)
                {
                    case FBCollectionLevelPosition.Bottom:
                        BottomFoldedOut = value;
                        break;
                    case FBCollectionLevelPosition.Top:
                        TopFoldedOut = value;
                        break;
                    case FBCollectionLevelPosition.Left:
                    case FBCollectionLevelPosition.Right:
                        this.levelFoldedOut = value;
                        break;
                }
            }
        }

        /// <summary>
        /// The friends.
        /// </summary>
        private List<FBTag> friends = new List<FBTag>();

        /// <summary>
        /// Indicates whether this instance corresponds to the current map. For an optimized rendering performance.
        /// </summary>
        private bool inCurrentLevelMap;

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>The position.</value>
        private FBCollectionLevelPosition Position
        {
            get
            {
                return this.position;
            }
            set
            {
                // Tags are moved only on an actual change; SetParent with false keeps each tag's
                // local position, rotation and scale under its new layout.
                var cached = this.position;
                this.position = value;
                if (cached != this.position)
                {
                    // None has no case here, so the tags stay where they are and currentLayout is
                    // unchanged, which is why UpdatePosition reparents to the world layout itself.
                    switch (this.Position)
                    {
                        case FBCollectionLevelPosition.Left:
                        case FBCollectionLevelPosition.Right:
                            this.friends.ForEach(f => f.transform.SetParent(this.levelLayout.transform, false));
                            this.currentLayout = this.levelLayout;
                            break;
                        case FBCollectionLevelPosition.Top:
                            this.friends.ForEach(f => f.transform.SetParent(this.topLayout.transform, false));
                            this.currentLayout = this.topLayout;
                            break;
                        case FBCollectionLevelPosition.Bottom:
                            this.friends.ForEach(f => f.transform.SetParent(this.bottomLayout.transform, false));
                            this.currentLayout = this.bottomLayout;
                            break;
                    }

                    // Arrows and friend caps are refreshed after the move because the layouts'
                    // child counts just changed.
                    this.UpdateVisibilites();
                }
            }
        }

        /// <summary>
        /// Awake this instance.
        /// </summary>
        private void Awake()
        {
            Assert.IsTrue(this.dogTagPrefab != null, "dogTagPrefab != null");
            Assert.IsTrue(this.arrowPrefab != null, "arrowPrefab != null");
        }

        /// <summary>
        /// Updates the visibilities.
        /// </summary>
        private void UpdateVisibilites()
        {
            // An arrow shows only when its layout holds more than one child; in the level layout
            // the arrow is itself a child, so it shows once at least one tag is there.
            topArrow.enabled = this.topLayout.gameObject.GetChildren().Count() > 1;
            bottomArrow.enabled = this.bottomLayout.gameObject.GetChildren().Count() > 1;
            this.levelArrow.enabled = this.levelLayout.gameObject.GetChildren().Count() > 1;
            System.Array.ForEach(this.visibilityChecker, v => v.UpdateVisibility());
        }

        /// <summary>
        /// Repaint this instance.
        /// </summary>
        public void Repaint()
        {
            // The level layout is placed before the checks below decide whether it is active.
            this.UpdateLevelPosition();

            // The level layout is only active on the level map showing this collection's world;
            // Update uses the same flag to track scrolling.
            this.inCurrentLevelMap = DataFramework.Instance.ScreenObserver.Current == Screens.LevelMap
                && DataFramework.Instance.GameConfig.Worlds.GetWorldIndex(DataFramework.Instance.AssetBundleManager.CurrentWorldName) == this.Index.worldIndex;
            this.levelLayout.gameObject.SetActive(this.inCurrentLevelMap);
            // Moving the anchor to the last sibling makes it draw after its siblings in the UI.
            this.levelAnchor.transform.SetAsLastSibling();

            this.dirty = true;
            // added gameObject active in Hierarchy check due error while quitting the application and calling the CoroutinerHost
            if (this.gameObject.activeInHierarchy)
            {
                this.StartCoroutine(this.RepaintRoutine());
            }
            else
            {
                this.InstantRepaint();
            }
        }

        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        private void OnDestroy()
        {
            // The level layout lives under the level anchor, not under this object, so it has to
            // be destroyed here explicitly.
            this.StopAllCoroutines();
            Destroy(this.levelLayout.gameObject);
        }

        /// <summary>
        /// Repaints after a frame.
        /// </summary>
        /// <returns>IEnumerator.</returns>
        private IEnumerator RepaintRoutine()
        {
            // The top and bottom layouts are switched off for one frame and back on, and dirty
            // clears only once they are active again.
            this.topLayout.gameObject.SetActive(false);
            this.bottomLayout.gameObject.SetActive(false);
            yield return null;
            this.topLayout.gameObject.SetActive(true);
            this.bottomLayout.gameObject.SetActive(true);
            this.dirty = false;
        }

        /// <summary>
        /// Repaints instantly.
        /// </summary>
        private void InstantRepaint()
        {
            // Same end state as RepaintRoutine without the frame wait, used when the object is
            // inactive and cannot run a coroutine.
            this.topLayout.gameObject.SetActive(true);
            this.bottomLayout.gameObject.SetActive(true);
            this.dirty = false;
        }

        /// <summary>
        /// Updates the level position.
        /// </summary>
        private void UpdateLevelPosition()
        {
            // A layout that can fold is closed first; the world layout and a null current layout
            // before the first Position are skipped.
            if (this.currentLayout != null && this.currentLayout != this.worldLayout)
            {
                this.InstantFoldIn();
            }

            // The level map's buttons are there once it has built its map (friends can come before).
            if (this.levelMap.IsLevelMapReady && DataFramework.Instance.GameConfig.Worlds.GetWorldIndex(DataFramework.Instance.AssetBundleManager.CurrentWorldName) == this.Index.worldIndex)
            {
                // The layout is first put on the button's world position and then offset in
                // anchored coordinates, so repeated calls don't pile up offsets: e.g. an anchored
                // x of 300 becomes 452 for Left or 148 for Right, and y drops by 7. For Top and
                // Bottom only the button position is set.
                this.levelLayout.transform.position = this.levelMap.GetButtonPos(this.Index.levelIndex);
                var anchor = ((RectTransform)this.levelLayout.transform).anchoredPosition.x;

                // Left turns the arrow by 90 degrees and puts it at x -55; Right mirrors both
                // values.
                if (this.Position == FBCollectionLevelPosition.Left)
                {
                    this.levelArrow.transform.rotation = Quaternion.Euler(new Vector3 {
                        z = 90
                    });
                    ((RectTransform)this.levelArrow.transform).anchoredPosition = new Vector2(-55f, 0f);
                    ((RectTransform)this.levelLayout.transform).anchoredPosition = new Vector2(anchor + 152, ((RectTransform)this.levelLayout.transform).anchoredPosition.y - 7);
                }
                else if (this.Position == FBCollectionLevelPosition.Right)
                {
                    this.levelArrow.transform.rotation = Quaternion.Euler(new Vector3 {
                        z = -90
                    });
                    ((RectTransform)this.levelArrow.transform).anchoredPosition = new Vector2(55f, 0f);
                    ((RectTransform)this.levelLayout.transform).anchoredPosition = new Vector2(anchor - 152, ((RectTransform)this.levelLayout.transform).anchoredPosition.y - 7);
                }

                this.levelAnchor.SetAsLastSibling();
            }
        }

        /// <summary>
        /// Gets the open spacing.
        /// </summary>
        /// <value>The open spacing.</value>
        private int OpenSpacing
        {
            get
            {
                // Left flips the sign of both spacings, e.g. folding out on the right animates
                // from -10 to -76 and on the left from 10 to 76.
                switch (this.Position)
                {
                    case FBCollectionLevelPosition.Top:
                    case FBCollectionLevelPosition.Bottom:
                    case FBCollectionLevelPosition.Right:
                        return -76;
                    case FBCollectionLevelPosition.Left:
                        return 76;
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets the distance between the friends of the friend collection when closed.
        /// </summary>
        /// <value>The distance between the closed friends.</value>
        private int ClosedSpacing
        {
            get
            {
                switch (this.Position)
                {
                    case FBCollectionLevelPosition.Top:
                    case FBCollectionLevelPosition.Bottom:
                    case FBCollectionLevelPosition.Right:
                        return -10;
                    case FBCollectionLevelPosition.Left:
                        return 10;
                }
                return 0;
            }
        }

        /// <summary>
        /// Removes the friend.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="listEmpty">if set to <c>true</c> [list empty].</param>
        public void RemoveFriend(string id, out bool listEmpty)
        {
            // Order matters: fold-in is skipped while dirty, and StopAllCoroutines can end
            // RepaintRoutine while the top and bottom layouts are off, so a pending repaint is
            // finished instantly to switch them back on.
            this.InstantFoldIn();
            this.StopAllCoroutines();
            if (this.dirty)
            {
                this.InstantRepaint();
            }
            // First throws when no tag has this Facebook ID, so callers must pass an ID that was
            // added.
            var friend = this.friends.First(f => f.ConnectedUser.FacebookID == id);
            // Destroy takes effect at the end of the frame, but the tag leaves the list at once,
            // so listEmpty is already true when the last one goes.
            Destroy(friend.gameObject);
            this.friends.Remove(friend);

            listEmpty = this.friends.Count == 0;
        }

        /// <summary>
        /// Called when the user taps on the collection.
        /// </summary>
        public void OnClick()
        {
            // Taps while the tags sit in the world layout do nothing.
            if (this.currentLayout != this.worldLayout)
            {
                // An unfinished spacing animation is stopped before the opposite one starts, so
                // two tweens never drive the spacing at once.
                this.StopAllCoroutines();

                if (this.FoldedOut)
                {
                    this.FoldedOut = false;
                    CommandQueue queue = new CommandQueue();
                    // The Ref reads and writes through currentLayout at each step, so the tween
                    // acts on whichever layout is current while it runs.
                    Ref<float> reference = new Ref<float>(() => this.currentLayout.spacing, value => this.currentLayout.spacing = value);

                    // Animates over 0.3 with a sine in-out ease from the present spacing to the
                    // target, e.g. -76 back to -10 for a top collection.
                    queue.Enqueue(Commands.ChangeTo(reference, this.ClosedSpacing, 0.3f, Ease.InOutSin()));
                    this.StartCoroutine(queue.WaitTillFinished());
                }
                else
                {
                    this.FoldedOut = true;
                    CommandQueue queue = new CommandQueue();
                    Ref<float> reference = new Ref<float>(() => this.currentLayout.spacing, value => this.currentLayout.spacing = value);

                    queue.Enqueue(Commands.ChangeTo(reference, this.OpenSpacing, 0.3f, Ease.InOutSin()));
                    this.StartCoroutine(queue.WaitTillFinished());
                }
            }
        }

        /// <summary>
        /// Folds in this instance instantly.
        /// </summary>
        public void InstantFoldIn()
        {
            // While dirty nothing is reset; otherwise all three fold flags clear, including the
            // static top and bottom ones shared by all collections, but only this collection's
            // current layout snaps to ClosedSpacing.
            if (!this.dirty)
            {
                this.StopAllCoroutines();
                TopFoldedOut = BottomFoldedOut = this.levelFoldedOut = false;
                if (this.currentLayout != this.worldLayout)
                {
                    this.currentLayout.spacing = this.ClosedSpacing;
                }
            }
        }

        /// <summary>
        /// Initializes the specified friend collection.
        /// </summary>
        /// <param name="top">The top.</param>
        /// <param name="bottom">The bottom.</param>
        /// <param name="levels">The level.</param>
        /// <param name="levelMap">The level map.</param>
        /// <param name="world">The world.</param>
        public void Init(HorizontalLayoutGroup top, HorizontalLayoutGroup bottom, Transform levels, LevelMapBehaviour levelMap, HorizontalLayoutGroup world, WorldLevelIndex index)
        {
            // Because && binds tighter than ||, this rejects a null world or any levelIndex of 60
            // or more, e.g. 59 passes and 60 logs and returns with no field assigned.
            if (world == null || index.levelIndex >= 60 && index.levelIndex >= 0)
            {
                Debug.LogWarning("Too high cheated progress: " + index);
                return;
            }
            this.Index = index;
            this.levelAnchor = levels;
            this.levelMap = levelMap;
            this.topLayout = top;
            this.bottomLayout = bottom;
            this.worldLayout = world;
            // Adding a layout group gives the new object a RectTransform, which the RectTransform
            // casts below rely on; it starts at scene root and is parented under the level anchor
            // further down.
            this.levelLayout = new GameObject().AddComponent<HorizontalLayoutGroup>();
            var horizontalFriendComponent = this.levelLayout.gameObject.AddComponent<MaxFriendsComponent>();
            // Cap for this level layout only; the top, bottom and world checkers come from
            // components already on those layouts.
            horizontalFriendComponent.MaxCount = 5;
            this.levelLayout.childControlWidth = true;
            this.levelLayout.childControlHeight = true;
            this.levelLayout.childForceExpandWidth = false;
            this.levelLayout.childForceExpandHeight = false;
            // Position is still None here, so ClosedSpacing yields 0 at this point.
            this.levelLayout.spacing = this.ClosedSpacing;
            this.levelLayout.name = "LevelCollection " + index;

            this.levelArrow = Instantiate(this.arrowPrefab);
            this.levelArrow.transform.SetParent(this.levelLayout.transform);
            // Adds 3 to the arrow's y scale, e.g. 1 becomes 4.
            this.levelArrow.transform.localScale += new Vector3 {
                y = 3
            };
            this.levelArrow.name = "Arrow";

            ((RectTransform)this.levelLayout.transform).sizeDelta = Vector2.zero;
            this.levelLayout.transform.SetParent(this.levelAnchor, false);
            // currentLayout is still null, so this only places the level layout when the map is
            // ready and shows this world.
            this.UpdateLevelPosition();

            // These are static, so each Init replaces the arrows for every collection; passing
            // true also finds inactive children.
            topArrow = this.topLayout.GetComponentInChildren<Image>(true);
            bottomArrow = this.bottomLayout.GetComponentInChildren<Image>(true);

            // Order is level, top, bottom, world; UpdateVisibilites refreshes all four.
            this.visibilityChecker = new MaxFriendsComponent[4];
            this.visibilityChecker[0] = horizontalFriendComponent;
            this.visibilityChecker[1] = this.topLayout.GetComponent<MaxFriendsComponent>();
            this.visibilityChecker[2] = this.bottomLayout.GetComponent<MaxFriendsComponent>();
            this.visibilityChecker[3] = this.worldLayout.GetComponent<MaxFriendsComponent>();
        }

        /// <summary>
        /// Adds the friend.
        /// </summary>
        /// <param name="user">The user.</param>
        public void AddFriend(FBUser user)
        {
            // Folding in first makes the new tag join at closed spacing; currentLayout must
            // already be set by UpdatePosition.
            this.InstantFoldIn();
            var friend = Instantiate(this.dogTagPrefab);
            friend.ConnectedUser = user;
            friend.SwapPicture(user.Picture);
            friend.transform.SetParent(this.currentLayout.transform, false);
            friend.name = "FBFriend: " + user.FacebookID;
            var button = friend.GetComponent<Button>();
            // Replacing all listeners makes a tap on any tag toggle the whole collection and
            // nothing else.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(this.OnClick);
            this.friends.Add(friend);
        }

        /// <summary>
        /// Update is called once per frame.
        /// </summary>
        private void Update()
        {
            if (this.inCurrentLevelMap)
            {
                // Scaled by 100 to compare with the band: a button y of 0.2 gives 20, above 12, so
                // the tags go to Top; -0.3 gives -30 and Bottom; 0.05 gives 5, inside the band.
                float pos = this.levelMap.GetButtonPos(this.Index.levelIndex).y * 100f;
                bool playerPosOutside = pos > ButtonPositionTop || pos < ButtonPositionBottom;
                if (playerPosOutside)
                {
                    // Only the level layout is swapped out; tags already at top or bottom stay
                    // there while outside the band.
                    if (this.currentLayout == this.levelLayout)
                    {
                        // Outside the band pos is above 12 or below -14, so its sign matches the
                        // side crossed.
                        this.Position = pos > 0
                        ? FBCollectionLevelPosition.Top
                        : FBCollectionLevelPosition.Bottom;
                    }
                }
                else if (this.currentLayout != this.levelLayout)
                {
                    // Back inside the band, UpdatePosition picks Left or Right for this world and
                    // UpdateLevelPosition re-places the layout at the button.
                    this.UpdatePosition(MapType.Level);
                    this.UpdateLevelPosition();
                }
            }
        }

        /// <summary>
        /// Updates the position.
        /// </summary>
        /// <param name="map">The map.</param>
        public void UpdatePosition(MapType map)
        {
            // On the level map a later current world puts the tags at Bottom and an earlier one at
            // Top, e.g. current 3 with collection world 1 gives Bottom; in its own world this
            // object's local x picks Right above 0, else Left.
            int currentWorldIndex = DataFramework.Instance.GameConfig.Worlds.GetWorldIndex(DataFramework.Instance.AssetBundleManager.CurrentWorldName);
            if (map == MapType.Level)
            {
                if (currentWorldIndex > this.Index.worldIndex)
                {
                    this.Position = FBCollectionLevelPosition.Bottom;
                }
                else if (currentWorldIndex < this.Index.worldIndex)
                {
                    this.Position = FBCollectionLevelPosition.Top;
                }
                else if (this.transform.localPosition.x > 0)
                {
                    this.Position = FBCollectionLevelPosition.Right;
                }
                else if (this.transform.localPosition.x <= 0)
                {
                    this.Position = FBCollectionLevelPosition.Left;
                }
            }
            else
            {
                // Setting None reparents nothing, so the tags are moved to the world layout here
                // and both static arrows are hidden.
                this.Position = FBCollectionLevelPosition.None;
                this.friends.ForEach(f => f.transform.SetParent(this.worldLayout.transform, false));
                this.currentLayout = this.worldLayout;
                topArrow.enabled = bottomArrow.enabled = false;
            }
        }
    }
}
