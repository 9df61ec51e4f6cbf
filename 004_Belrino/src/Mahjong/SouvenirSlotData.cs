/*
 * An immutable value holding a slot's collected amount, needed amount and optional souvenir asset.
 * The constructor asserts that neededAmount is positive, which lets SouvenirSlot tell a real value
 * from the default one.
 */
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public struct SouvenirSlotData
	{
		private int amount;
		private int neededAmount;
		private SouvenirAssets asset;

		public SouvenirSlotData(int amount, int neededAmount, SouvenirAssets asset)
		{
			Assert.IsTrue(neededAmount > 0, "neededAmount > 0");
			this.amount = amount;
			this.neededAmount = neededAmount;
			this.asset = asset;
		}

		public int Amount {
			get { return amount; }
		}

		public int NeededAmount {
			get { return neededAmount; }
		}

		public SouvenirAssets Asset {
			get { return asset; }
		}
	}
}
