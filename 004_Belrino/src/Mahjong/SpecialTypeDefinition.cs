/*
 * Serializable pairing of a sprite with a SpecialType; EnumValue exposes that SpecialType as int
 * for the base class.
 */
using UnityEngine;
namespace Belrino.Mahjong {

    [System.Serializable]
    public class SpecialTypeDefinition : EnumSpriteDefinition {
		[SerializeField] private SpecialType specialType;
		public SpecialType SpecialType {
			get {
				return this.specialType;
			}
		}
		public SpecialTypeDefinition() {}

	    public override int EnumValue {
		    get {
			    return (int) SpecialType;
		    }
	    }
    }
}
