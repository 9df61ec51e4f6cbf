/*
 * Serializable pairing of a sprite with a FaceType; EnumValue exposes that FaceType as int for the
 * base class.
 */
using UnityEngine;

namespace Belrino.Mahjong {

    [System.Serializable]
    public class FaceTypeDefinition : EnumSpriteDefinition {
		[SerializeField] private FaceType faceType;
		public FaceType FaceType {
			get {
				return this.faceType;
			}
		}

	    public FaceTypeDefinition() {}

	    public override int EnumValue {
		    get {
			    return (int) FaceType;
		    }
	    }
    }
}
