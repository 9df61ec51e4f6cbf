/*
 * Finds a world map prefab by name suffix: it returns the first array entry whose name ends with
 * the given text, or asserts and returns null when none does.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class WorldPrefabs : ScriptableObject
    {
        [SerializeField] private GameObject[] worldMapPrefabs;

        public GameObject GetWorldMapPrefab(string name)
        {
            var prefab = worldMapPrefabs.FirstOrDefault(p => p.name.EndsWith(name));
            Assert.IsTrue(prefab != null, "pref for " + name + " == null");
            return prefab;
        }
    }
}
