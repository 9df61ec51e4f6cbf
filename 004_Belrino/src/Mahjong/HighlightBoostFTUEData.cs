/*
 * Carries a boost button and a play button object as tutorial data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class HighlightBoostFTUEData : FTUEBaseData
    {
        public Button boost;
        public GameObject playButton;
    }
}
