/*
 * A matchable tile model with a face type. Its lookup number is recomputed whenever the face is
 * set. The four flower faces share one lookup number, the four season faces share another, and
 * every other face uses its enum value.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
    public class FaceTileModel : MatchableTileModel
    {
        private FaceType faceType;

        public FaceTileModel(TileData tileData) : base(tileData)
        {
            // Assigns through the property rather than the field, so LookupNumber is set from the
            // start.
            FaceType = tileData.FaceType;
        }

        public FaceType FaceType
        {
            get { return faceType; }
            // Writing the face here keeps LookupNumber in step; assigning faceType directly would
            // leave it stale.
            set
            {
                faceType = value;
                LookupNumber = GetLookUpNumber(faceType);
            }
        }

        /// <summary>
        /// Example: FlowersPlum and FlowersOrchid both return 35, SeasonsWinter returns 39, and any
        /// other face returns (int) face.
        /// </summary>
        public static int GetLookUpNumber(FaceType face)
        {
            int number = (int) face;
            if (IsFlowersTileType(face))
            {
                number = 35;
            }
            if(IsSeasonsTileType(face))
            {
                number = 39;
            }

            return number;
        }

        public static bool IsFlowersTileType(FaceType face)
        {
            return face == FaceType.FlowersPlum || face == FaceType.FlowersOrchid || face == FaceType.FlowersChrysanthemum ||
                   face == FaceType.FlowersBamboo;
        }
        public static bool IsSeasonsTileType(FaceType face)
        {
            return face == FaceType.SeasonsSpring || face == FaceType.SeasonsSummer || face == FaceType.SeasonsAutumn ||
                   face == FaceType.SeasonsWinter;
        }
        /// <summary>
        /// Rebuilds tile data from the current bounds, face and stone type.
        /// </summary>
        public override TileData GetTileData()
        {
            return new TileData(Bounds, FaceType, StoneType);
        }

        public bool IsFlowersTileType()
        {
            return IsFlowersTileType(FaceType);
        }
        public bool IsSeasonsTileType()
        {
            return IsSeasonsTileType(FaceType);
        }
        public bool IsRandomFace()
        {
            return FaceType == FaceType.Random;
        }


        public override string ToString()
        {
            return base.ToString() + " FaceTile: " + FaceType;
        }
    }
}
