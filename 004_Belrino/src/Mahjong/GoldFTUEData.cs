/*
 * Carries a gold goal object and a play button object as tutorial data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class GoldFTUEData : FTUEBaseData
    {
        public GameObject goldGoal;
        public GameObject playButton;
    }
}
