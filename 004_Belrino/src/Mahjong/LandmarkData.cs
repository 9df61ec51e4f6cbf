/*
 * Serialized landmark data read only through properties: the stars the landmark needs and the name
 * of its general stamp.
 */
namespace Belrino.Mahjong
{
    using System;
    using UnityEngine;

    [Serializable]
    public class LandmarkData
    {
        [SerializeField] int starsNeeded;
        [SerializeField] string generalStampName;

        public int StarsNeeded {
            get {
                return starsNeeded;
            }
        }

        public string GeneralStampName {
            get {
                return generalStampName;
            }
        }
    }
}
