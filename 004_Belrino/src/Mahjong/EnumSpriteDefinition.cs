/*
 * Abstract base pairing a serialized sprite with an enum value that each subclass returns as int.
 */
using System;
using UnityEngine;

namespace Belrino.Mahjong {

	[Serializable]
	public abstract class EnumSpriteDefinition {
		[SerializeField] private Sprite sprite;
		public Sprite Sprite {
			get {
				return this.sprite;
			}
		}
		public abstract int EnumValue { get; }
	}

}
