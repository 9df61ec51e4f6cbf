/*
 * Looks up the general data for each tile set by id from a serialized array. Callers can check an
 * id with HasTileSet before GetTileSetById asserts that a match exists.
 */
using System.Linq;
using Belrino.Mahjong;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class TileSetsAssets : ScriptableObject
    {
        [SerializeField]
        private GeneralTileSetData[] tileSets;

        public int Size { get { return tileSets.Length; } }

        public bool HasTileSet(int id)
        {
            return tileSets.Any(t => t.tileSetId == id);
        }

        public GeneralTileSetData GetTileSetById(int id)
        {
            // Returns the first match if ids repeat. ToList copies the array on every call.
            var tileSet = tileSets.ToList().Find(t => t.tileSetId == id);
            Assert.IsTrue(tileSet != null, "tileSet != null");
            return tileSet;
        }
    }
}
