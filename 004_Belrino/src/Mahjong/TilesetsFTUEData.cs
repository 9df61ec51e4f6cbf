/*
 * Adds inspector-assigned tileset and play button references to the FTUEBaseData fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assert = UnityEngine.Assertions.Assert;
using Random = System.Random;

namespace Belrino.Mahjong
{
    public class TilesetsFTUEData : FTUEBaseData
    {
        public Button tilesetButton;
        public Button playButton;
    }
}
