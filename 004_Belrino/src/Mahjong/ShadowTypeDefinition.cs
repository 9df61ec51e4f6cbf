/*
 * Serializable pairing of a sprite with a ShadowType; EnumValue exposes that ShadowType as int for
 * the base class.
 */
using UnityEngine;
namespace Belrino.Mahjong {

    [System.Serializable]
    public class ShadowTypeDefinition : EnumSpriteDefinition {

		[SerializeField] private ShadowType shadowType;
		public ShadowType ShadowType {
			get {
				return this.shadowType;
			}
		}

	    public ShadowTypeDefinition() {}

	    public override int EnumValue {
		    get {
			    return (int) ShadowType;
		    }
	    }
    }
}
