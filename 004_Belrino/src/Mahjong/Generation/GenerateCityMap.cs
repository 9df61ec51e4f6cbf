/*
 * Adds two inspector-set integer button offsets to GenerateCity and nothing else.
 */
using UnityEngine;

namespace Belrino.Mahjong.Generation
{
    public class GenerateCityMap : GenerateCity
    {
        [SerializeField]
        private int buttonBottomOffset;
        [SerializeField]
        private int buttonTopOffset;
    }
}
