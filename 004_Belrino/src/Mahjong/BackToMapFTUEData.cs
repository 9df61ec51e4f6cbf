/*
 * Extends FTUEBaseData with a single serialized reference to a UI Button.
 */
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class BackToMapFTUEData : FTUEBaseData
    {
        public Button mapButton;
    }
}
