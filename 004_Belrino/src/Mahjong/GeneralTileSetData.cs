/*
 * Serializable Unity data pairing a tile-set id with its stones, banner and selected-state
 * sprites.
 */
using System;
using UnityEngine;

namespace Belrino.Mahjong
{
    [Serializable]
    public class GeneralTileSetData
    {
        public int tileSetId;
        public Sprite stones;
        public Sprite banner;
        public Sprite selectedImage;
    }
}
