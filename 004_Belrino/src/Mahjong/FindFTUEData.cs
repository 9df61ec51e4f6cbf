/*
 * Extends FTUEBaseData with a type choosing between Star and Collectible.
 */
using UnityEngine;

using TMPro;

namespace Belrino.Mahjong
{
	public class FindFTUEData : FTUEBaseData
	{
		public enum FindType
		{
			Star,
			Collectible
		}

		public FindType type;
	}
}
