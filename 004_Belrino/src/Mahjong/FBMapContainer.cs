/*
 * Groups friends by their world-level progress index, with one FBCollection per index. A group is
 * created from the prefab for the first friend at an index and destroyed when its last friend
 * leaves. FriendChanged from FBUsersBehaviour drives additions, moves and removals, and two
 * dictionaries keep the friend-to-index and index-to-group maps in step. Switching to the level
 * map or the world map repositions every group for that map. The last chosen map is remembered so
 * that groups created later use it too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class FBMapContainer : MonoBehaviour
    {
        [SerializeField]
        private FBUsersBehaviour friendsBehaviour;

        [SerializeField]
        private FBCollection collectionPrefab;
        
        [SerializeField]
        private LevelMapBehaviour levelMap;
        
        [SerializeField]
        private WorldMapMenu worldMap;

        [SerializeField]
        private HorizontalLayoutGroup topLayout;
        [SerializeField]
        private HorizontalLayoutGroup bottomLayout;
        [SerializeField]
        private HorizontalLayoutGroup worldLayout;

        [SerializeField]
        private Transform levelMapAnchor;

        private MapType currentMap;

        /// <summary>
        /// Maps each friend ID to the index of the group that holds it, so the old group can be
        /// found when the friend moves or is removed.
        /// </summary>
        private Dictionary<string, WorldLevelIndex> friends = new Dictionary<string, WorldLevelIndex>();
        /// <summary>
        /// Holds exactly one group per distinct index that has at least one friend.
        /// </summary>
        private Dictionary<WorldLevelIndex, FBCollection> levelContainers = new Dictionary<WorldLevelIndex, FBCollection>();

        private static FBHandler FBHandler => DataFramework.Instance.FBHandler;

        private void Awake()
        {
            Assert.IsTrue(friendsBehaviour != null, "friendsBehaviour != null");
            Assert.IsTrue(collectionPrefab != null, "collectionPrefab != null");
            Assert.IsTrue(levelMap != null, "levelMap != null");
            Assert.IsTrue(worldMap != null, "worldMap != null");
            Assert.IsTrue(topLayout != null, "topLayout != null");
            Assert.IsTrue(bottomLayout != null, "bottomLayout != null");
            Assert.IsTrue(worldLayout != null, "worldLayout != null");
            Assert.IsTrue(levelMapAnchor != null, "levelMapAnchor != null");
            friendsBehaviour.FriendChanged += OnFriendsChanged;
            DataFramework.Instance.ScreenObserver.CurrentScreenChanged += OnScreenChanged;
        }

        private void OnDestroy()
        {
            if (!DataFramework.IsNull)
                DataFramework.Instance.ScreenObserver.CurrentScreenChanged -= OnScreenChanged;
        }

        /// <summary>
        /// The game switches between the level map and the world map: the groups move to that map.
        /// </summary>
        private void OnScreenChanged(object sender, ScreenChangedEventArgs e)
        {
            // Any other screen leaves the groups where they are.
            if (e.Screen == Screens.LevelMap)
                UpdateLevelMapPositions();
            else if (e.Screen == Screens.WorldMap)
                UpdateWorldMapPositions();
        }

        public void OnScroll()
        {
            foreach (var container in levelContainers.Values)
            {
                // Every existing group is told to fold in at once, whatever map is showing.
                container.InstantFoldIn();
            }
        }

        private void OnFriendsChanged(FBFriendEventArgs e)
        {
            // A removed user must already be recorded in friends, because the Dictionary indexer
            // throws KeyNotFoundException for an unknown ID.
            if (e.removedUser)
                RemoveFriend(friends[e.user.FacebookID], e.user.FacebookID);
            else
                UpdateFriend(e.user);
        }

        private void UpdateFriend(FBUser friend)
        {
            WorldLevelIndex oldIndex;
            if (friends.TryGetValue(friend.FacebookID, out oldIndex))
            {
                // A friend is moved only when the index really differs. For example, a friend
                // reported again at 1-3 causes no change, but one reported at 1-4 leaves the 1-3
                // group and joins the 1-4 group.
                if (oldIndex.CompareTo(friend.ProgressIndices) != 0)
                {
                    RemoveFriend(oldIndex, friend.FacebookID);
                    AddFriend(friend);
                }
            }
            else
            {
                AddFriend(friend);
            }
        }

        private void AddFriend(FBUser friend)
        {
            // Dictionary.Add throws for a duplicate ID, so any old entry must be removed first, as
            // UpdateFriend does.
            friends.Add(friend.FacebookID, friend.ProgressIndices);

            FBCollection wc = null;

            if (!levelContainers.TryGetValue(friend.ProgressIndices, out wc))
            {
                wc = Instantiate(collectionPrefab);
                wc.transform.SetParent(transform, false);
                wc.name = "FriendCollection " + friend.ProgressIndices;
                wc.Init(topLayout, bottomLayout, levelMapAnchor, levelMap, worldLayout, friend.ProgressIndices);
                levelContainers.Add(friend.ProgressIndices, wc);

                // Starts at the level button position (once the level map has its buttons); the
                // refresh below repositions every group for the current map.
                if (levelMap.IsLevelMapReady)
                    wc.transform.position = levelMap.GetButtonPos(friend.ProgressIndices.levelIndex);

                if (currentMap == MapType.World)
                    UpdateWorldMapPositions();
                else
                    UpdateLevelMapPositions();
            }

            wc.AddFriend(friend);
        }
        
        public void UpdateLevelMapPositions()
        {
            // This is recorded before repositioning so that AddFriend refreshes new groups for the
            // same map.
            currentMap = MapType.Level;

            // ToList takes a snapshot of the groups. UpdatePosition runs first and the button
            // position is assigned after it, so on the level map the group always sits on its
            // level's button.
            levelContainers.Values.ToList().ForEach(cw =>
            {
                cw.UpdatePosition(MapType.Level);
                cw.transform.position = levelMap.GetButtonPos(cw.Index.levelIndex);
                cw.Repaint();
            });
        }
        
        public void UpdateWorldMapPositions()
        {
            currentMap = MapType.World;
            
            // On the world map only the group's own UpdatePosition places it; no transform
            // position is set here.
            levelContainers.Values.ToList().ForEach(cw =>
            {
                cw.UpdatePosition(MapType.World);
                cw.Repaint();
            });
        }

        private void RemoveFriend(WorldLevelIndex oldIndex, string id)
        {
            if (levelContainers.ContainsKey(oldIndex))
            {
                bool empty;
                // The out flag reports whether the group has no friends left. An empty group is
                // destroyed and its key dropped, so a later friend at that index gets a new group.
                levelContainers[oldIndex].RemoveFriend(id, out empty);

                if (empty)
                {
                    Destroy(levelContainers[oldIndex].gameObject);
                    levelContainers.Remove(oldIndex);
                }
            }

            // The ID is forgotten even when no group existed for its index.
            friends.Remove(id);
        }
    }
}
