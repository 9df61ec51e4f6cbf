/*
 * Carries a button and an anchor GameObject as tutorial data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class FirstLevelFTUEData : FTUEBaseData
    {
        public Button button;
        public GameObject ftueAnchor;
    }
}
