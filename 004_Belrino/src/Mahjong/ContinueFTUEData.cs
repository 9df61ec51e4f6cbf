/*
 * Carries a continue button and a SpecialType value as tutorial data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class ContinueFTUEData : FTUEBaseData
    {
        public Button continueButton;
        public SpecialType type;
    }
}
