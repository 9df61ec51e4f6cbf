/*
 * Carries the spin button that a tutorial step points at.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class SpinFTUEData : FTUEBaseData
    {
        public Button spinButton;
    }
}
