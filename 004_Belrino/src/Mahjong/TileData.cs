/*
 * Serializable description of one layout tile: its bounds, its tile type, and the face, special,
 * stone and luggage values that go with it. The face and special constructors chain to the type
 * constructor with Face or Special and then set their own enum, leaving the other at its default.
 * MakeCopy clones the values onto new bounds, and the static helpers sort stone types into
 * envelope groups.
 */
using System;
using UnityEngine;

namespace Belrino.Mahjong {

    [System.Serializable]
    public class TileData {

	    [SerializeField] private TileBounds bounds;
	    [SerializeField] private TileType type;
	    [SerializeField] private FaceType faceType;
	    [SerializeField] private SpecialType specialType;
	    [SerializeField] private StoneType stoneType;
	    [SerializeField] private LuggageType luggageType;

	    public LuggageType LuggageType {
		    get { return luggageType; }
		    set { luggageType = value; }
	    }

	    public TileData(TileBounds bounds, FaceType faceType, StoneType stoneType = StoneType.None) :
		    this(bounds, TileType.Face, stoneType) {
		    this.faceType = faceType;
	    }

        public TileData(TileBounds bounds, SpecialType specialType, StoneType stoneType = StoneType.None) :
	        this(bounds, TileType.Special, stoneType) {
	        this.specialType = specialType;
        }

	    public TileData(TileBounds bounds, TileType type, StoneType stoneType = StoneType.None) {
		    this.bounds = bounds;
		    this.type = type;
		    this.stoneType = stoneType;
        }

	    public TileData() { }

	    public TileBounds Bounds {
		    get { return bounds; }
		    set { bounds = value; }
	    }

	    public TileType Type {
		    get { return type; }
		    set { type = value; }
	    }

	    public FaceType FaceType {
		    get { return faceType; }
		    set { faceType = value; }
	    }

	    public SpecialType SpecialType {
		    get { return specialType; }
		    set { specialType = value; }
	    }

	    public StoneType StoneType {
		    get { return stoneType; }
		    set { stoneType = value; }
	    }

	    /// <summary>
	    /// Every field is carried over except bounds, which takes newBounds; a new object is
	    /// returned and this one is not modified.
	    /// </summary>
	    public TileData MakeCopy(TileBounds newBounds) {
		    return new TileData {
			    bounds = newBounds,
			    type = this.type,
                stoneType = this.stoneType,
                SpecialType = SpecialType,
                FaceType = FaceType,
                LuggageType = LuggageType,
            };
	    }

	    /// <summary>
	    /// True for the four envelope stone types, plain and opaque; the normal and super checks
	    /// below split these four into two pairs, so any value passing this check passes exactly
	    /// one of them.
	    /// </summary>
	    public static bool IsEnvelopeStoneType(StoneType type) {
		    return type == StoneType.Normal || 
		           type == StoneType.Super ||
		           type == StoneType.OpaqueNormal ||
		           type == StoneType.OpaqueSuper;
	    }

	    public static bool IsNormalEnvelopeStoneType(StoneType type) {
		    return type == StoneType.Normal || type == StoneType.OpaqueNormal;
	    }

	    public static bool IsSuperEnvelopeStoneType(StoneType type) {
		    return type == StoneType.Super || type == StoneType.OpaqueSuper;
	    }
    }
}
