/*
 * Carries a single time button as data for a tutorial.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class PowerUpTimeFTUEData : FTUEBaseData
    {
        public Button timeButton;
    }
}
