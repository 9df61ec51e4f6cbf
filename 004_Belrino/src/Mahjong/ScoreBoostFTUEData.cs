/*
 * Carries a single boost button as data for a tutorial.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class ScoreBoostFTUEData : FTUEBaseData
    {
        public Button boost;
    }
}
