/*
 * A ScriptableObject that stores each souvenir's silhouette and collected sprites and returns them
 * by index.
 */
namespace Belrino.Mahjong
{
    using UnityEngine;
    using UnityEngine.Assertions;

    [System.Serializable]
    public class SouvenirAssets {
        public Sprite silhouetteAsset;
        public Sprite collectedAsset;
    }

    public class WorldAssets : ScriptableObject {
        [SerializeField] SouvenirAssets[] souveniers;

        public SouvenirAssets GetSouvenier(uint index) {
            // The index is unsigned, so only the upper bound needs checking.
            Assert.IsTrue(index < souveniers.Length, "index < souveniers.Length");
            return souveniers[index];
        }

        public bool Valid() {
            return true;
        }
    }

}
