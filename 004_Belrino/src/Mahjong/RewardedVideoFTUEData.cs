/*
 * Pairs a rewarded video type with the button that a tutorial highlights.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class RewardedVideoFTUEData : FTUEBaseData
    {
        public RewardedVideoType type;
        public Button clickTarget;
    }
}
