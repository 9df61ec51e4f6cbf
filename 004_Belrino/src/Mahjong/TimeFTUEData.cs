/*
 * Carries a time goal object and a play button object as tutorial data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class TimeFTUEData : FTUEBaseData
    {
        public GameObject timeGoal;
        public GameObject playButton;
    }
}
