/*
 * Carries a boost button and a play button as tutorial data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class BombBoostFTUEData : FTUEBaseData
    {
        public Button boost;
        public Button playButton;
    }
}
