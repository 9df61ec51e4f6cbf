/*
 * Holds the button references handed to the closed-barrier and landmark-fixed tutorials.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class ClosedBarrierReachedFTUEData : FTUEBaseData
    {
        public Button button;
    }

    public class LandMarkFixedFTUEData : FTUEBaseData
    {
        public Button landmarkButton;
    }
}
