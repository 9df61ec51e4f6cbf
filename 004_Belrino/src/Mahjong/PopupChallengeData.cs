/*
 * Challenges popup data recording whether it was opened from the level map.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
    public class PopupChallengeData : PopupBase.PopupDataBase
    {
        public bool openedInLevelMap;
    }
}
