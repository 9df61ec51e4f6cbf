/*
 * Records which configured unlockable profile items were already unlocked when StartObservation
 * runs. Items unlocked after that are reported as new until they are marked as seen. Both
 * dictionaries are keyed by item Id and filled together, only for unlockable items; an item
 * missing from them is never new and cannot be marked. Before StartObservation both dictionaries
 * are empty, so nothing counts as new.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class ProfileObserver : MonoBehaviour
    {
        [SerializeField]
        private GameConfigBehaviour gameConfig;
        [SerializeField]
        private UserDataBehaviour userData;

        private Dictionary<string, bool> featureWasUnlockedOnStartDict = new Dictionary<string, bool>();
        private Dictionary<string, bool> featureHasBeenSeenDict = new Dictionary<string, bool>();

        public int GetCountOfNewlyUnlockedFeatures(ProfileSelectionData[] profileSelectionData, ProfileSelectionContentType type)
        {
            // A type of All matches every content type.
            return profileSelectionData.Count(p => IsMarkedAsNew(p) && (
                    type == ProfileSelectionContentType.All || 
                    p.ContentType == type));
        }

        /// <summary>
        /// An item is new when it is unlockable, unlocked now, was locked at start and has not been
        /// seen. Example: locked at start, unlocked later, it is new until MarkFeatureAsSeen is
        /// called.
        /// </summary>
        public bool IsMarkedAsNew(ProfileSelectionData profileSelectionData)
        {
            if(!(featureWasUnlockedOnStartDict.ContainsKey(profileSelectionData.Id) || featureHasBeenSeenDict.ContainsKey(profileSelectionData.Id)))
            {
                return false; // Not available as configured in config
            }

            var isUnlockable = ProfileSelectionObject.IsUnlockable(profileSelectionData);
            // Both dictionaries gain keys together, so a key present in either can be indexed in
            // both.
            return isUnlockable &&
                ProfileSelectionObject.IsUnlocked(profileSelectionData) &&
                !featureWasUnlockedOnStartDict[profileSelectionData.Id] && 
                !featureHasBeenSeenDict[profileSelectionData.Id];
        }

        public void MarkFeatureAsSeen(ProfileSelectionData profileSelectionData)
        {
            var isUnlockable = ProfileSelectionObject.IsUnlockable(profileSelectionData);
            // Marking is ignored unless the item is currently unlocked and was recorded at start.
            if(!(isUnlockable && ProfileSelectionObject.IsUnlocked(profileSelectionData) && featureHasBeenSeenDict.ContainsKey(profileSelectionData.Id)))
            {
                return; // Not unlocked or not available as configured in config
            }

            featureHasBeenSeenDict[profileSelectionData.Id] = true;
            
        }

        public void StartObservation()
        {
            foreach(var profileSelectionData in gameConfig.GameConfiguration.profileSelectionData)
            {
                var isUnlockable = ProfileSelectionObject.IsUnlockable(profileSelectionData);
                if(isUnlockable)
                {
                    //Load state at the beginning of the observation
                    var isUnlocked = ProfileSelectionObject.IsUnlocked(profileSelectionData);
                    featureWasUnlockedOnStartDict[profileSelectionData.Id] = isUnlocked;
                    // Seen starts equal to unlocked, so items already unlocked at start never show
                    // as new.
                    featureHasBeenSeenDict[profileSelectionData.Id] = isUnlocked;
                }
            }
        }

        private void Awake()
        {
            Assert.IsTrue(gameConfig != null, "gameConfig != null");
            Assert.IsTrue(userData != null, "userData != null");
        }
    }
}
