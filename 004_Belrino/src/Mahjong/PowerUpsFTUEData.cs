/*
 * Carries the bomb, hint and shuffle buttons as data for one tutorial.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class PowerUpsFTUEData : FTUEBaseData
    {
        public Button bombButton;
        public Button hintButton;
        public Button shuffleButton;
    }
}
