/*
 * Holds city sign prefabs and returns the CitySign component found in a prefab's children,
 * asserting that both the prefab and the component exist.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class CitySignPrefabs : ScriptableObject
    {
        [SerializeField]
        private GameObject[] citySigns;

        public CitySign GetCitySign(string cityName)
        {
            // The first prefab in array order whose name ends with cityName is used.
            var citySign = citySigns.FirstOrDefault(p => p.name.EndsWith(cityName));
            Assert.IsTrue(citySign != null, "citySign != null " + cityName);
            Assert.IsTrue(citySign != null, "citySign != null " + cityName);
            var citySignComp = citySign.GetComponentInChildren<CitySign>();
            Assert.IsTrue(citySignComp != null, "citySignComp != null " + cityName);

            return citySignComp;
        }
    }
}
