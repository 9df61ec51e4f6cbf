/*
 * Keeps one FBTag per friend ID and turns each friend-list update from the handler into
 * FriendChanged events. SetFriendsData first reports and drops friends missing from the new list,
 * then creates or reuses a tag for each listed friend and reports it. It also forwards each
 * friend's later progress-index changes. Consumers such as FBMapContainer react to these events.
 */
using Belrino.Extension;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class FBUsersBehaviour : MonoBehaviour
    {
        [SerializeField]
        private FBTag facebookTagPrefab;

        private Dictionary<string, FBTag> friendTags = new Dictionary<string, FBTag>();

        public event FbFriendsEventHandler FriendChanged;

        private static FBHandler FbHandler => DataFramework.Instance.FBHandler;

        public FBUser Me => FbHandler.Me;
        
        public List<FBTag> GetFriendsTags(int filter)
        {
            // Matches on world only: filter 2 returns tags for friends anywhere in world 2.
            var filtered = this.friendTags.Where(p => p.Value.ConnectedUser.ProgressIndices.worldIndex == filter);
            return filtered.Select(k => k.Value).ToList();
        }

        public bool HasFriends()
        {
            return friendTags.Count > 0;
        }

        public void RefreshFriendData()
        {
            FbHandler.FireFriendsUpdated();
        }

        public List<FBTag> GetFriendsTags(WorldLevelIndex filter)
        {
            // Both world and level must match, so 2-5 returns only friends at exactly that level.
            var filtered = this.friendTags.Where(p => p.Value.ConnectedUser.ProgressIndices.worldIndex == filter.worldIndex && p.Value.ConnectedUser.ProgressIndices.levelIndex == filter.levelIndex);
            return filtered.Select(k => k.Value).ToList(); 
        }
        
        /// <summary>
        /// Only events raised from SetFriendsData pass this filter; OnWorldLevelIndexChanged
        /// forwards progress changes without it.
        /// </summary>
        private void FireFriendChanged(FBFriendEventArgs args)
        {
            // World-Level Index cannot be smaller than 0-0
            if (args.user.ProgressIndices >= new WorldLevelIndex(0, 0))
            {
                if (FriendChanged != null)
                    FriendChanged(args);
            }
        }
        
        public void SetFriendsData(List<FBUser> friendsData)
        {
            // A null list marks every tag as removed. The ToList snapshot is needed because
            // removing from a Dictionary while enumerating it throws InvalidOperationException.
            friendTags.Where(kvp => friendsData == null || friendsData.All(d => d.FacebookID != kvp.Key))
                .ToList().ForEach(kvp =>
                {
                    FireFriendChanged(new FBFriendEventArgs { user = kvp.Value.ConnectedUser, removedUser = true });
                    friendTags.Remove(kvp.Value.ConnectedUser.FacebookID);
                });

            if (!friendsData.IsNullOrEmpty())
            {
                foreach (var friend in friendsData)
                {
                    FBTag tag;

                    if (friendTags.ContainsKey(friend.FacebookID))
                    {
                        tag = friendTags[friend.FacebookID];
                    }
                    else
                    {
                        tag = Instantiate(facebookTagPrefab);
                        tag.transform.SetParent(transform);

                        tag.gameObject.name = "FB " + friend.FacebookID;

                        friendTags.Add(friend.FacebookID, tag);
                    }

                    // An existing tag is pointed at the newly received FBUser object.
                    tag.ConnectedUser = friend;
                    // Every listed friend raises a change, even one whose data did not change;
                    // FBMapContainer ignores those whose index is the same.
                    FireFriendChanged(new FBFriendEventArgs { user = friend });
                    
                    // Removing the handler before adding it keeps exactly one subscription when
                    // the same FBUser arrives in repeated updates.
                    friend.ProgressIndicesChanged -= OnWorldLevelIndexChanged;
                    friend.ProgressIndicesChanged += OnWorldLevelIndexChanged;
                }
            }
            else
            {
                friendTags.Clear();
            }
        }
        
        private void OnWorldLevelIndexChanged(FBFriendEventArgs args)
        {
            if (FriendChanged != null)
                FriendChanged(args);
        }

        private void Awake()
        {
            Assert.IsTrue(facebookTagPrefab != null, "facebookTagPrefab != null");
        }

        private void Start()
        {
            // Subscribed in Start and released in OnDestroy, but only while DataFramework still
            // exists.
            FbHandler.FriendsUpdated += SetFriendsData;
        }

        private void OnDestroy()
        {
            if (!DataFramework.IsNull)
                FbHandler.FriendsUpdated -= SetFriendsData;
        }

    }
    /// <summary>
    /// When removedUser is false, the user was added or updated.
    /// </summary>
    public class FBFriendEventArgs :EventArgs
    {
        public FBUser user;

        public bool removedUser = false;
    }
}
