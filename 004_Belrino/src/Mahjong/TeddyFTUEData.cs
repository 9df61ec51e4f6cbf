/*
 * Carries a teddy goal object and a play button object as tutorial data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class TeddyFTUEData : FTUEBaseData
    {
        public GameObject teddyGoal;
        public GameObject playButton;
    }
}
