/*
 * Carries the button that the slot machine tutorial points at.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class SlotMachineFTUEData : FTUEBaseData
    {
        public Button button;
    }
}
