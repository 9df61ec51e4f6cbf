/*
 * Holds the prefab and font references used for city generation in a ScriptableObject asset. Each
 * private field is serialized so it can be assigned in the Unity inspector. Each getter exposes
 * its field read-only, so code can read these references but cannot reassign them.
 */
using TMPro;
using UnityEngine;

namespace Belrino.Mahjong.Generation
{
    public class GenerateCityAssets : ScriptableObject
    {
        [SerializeField] CitySign citySignPrefab;
        public CitySign CitySignPrefab
        {
            get { return citySignPrefab; }
        }

        [SerializeField] Landmark landmarkPrefab;
        public Landmark LandmarkPrefab
        {
            get { return landmarkPrefab; }
        }

        /// <summary>
        /// Typed as a plain GameObject, unlike the other prefabs, so callers get no component
        /// reference from it.
        /// </summary>
        [SerializeField] GameObject cityMapButtonPrefab;
        public GameObject CityMapButtonPrefab
        {
            get { return cityMapButtonPrefab; }
        }

        [SerializeField] CityGate cityGatePrefab;
        public CityGate CityGatePrefab
        {
            get { return cityGatePrefab; }
        }

        [SerializeField] TMP_FontAsset simpleFont;
        public TMP_FontAsset SimpleFont
        {
            get { return simpleFont; }
        }
    }
}
