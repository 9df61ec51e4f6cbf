/*
 * Displays a souvenir's collected amount against the amount needed, using a progress bar and an
 * icon. UpdateWithData stores both counts and, unless in increase mode, reinitialises the bar.
 * IncreaseAmount adds one while below the need. It advances the bar by a single glow and then
 * stores the new count without reinitialising, so glows already lit stay visible.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	public class SouvenirSlot : MonoBehaviour
	{
		[SerializeField]
		private Image collected;
		[SerializeField]
		private CollectableProgressBar progress;

		public int Amount { get; private set; }
		public int Needed { get; private set; }

		public Vector3 IconPos {
			get { return gameObject.transform.position; }
		}

		protected void Awake()
		{
			Assert.IsTrue(collected != null, "collected != null");
			Assert.IsTrue(progress != null, "progress != null");
		}

		#region public
		public void IncreaseAmount()
		{
			// Once the amount reaches the need, further calls change nothing.
			bool max = Amount >= Needed;
			if (max) {
				return;
			}
			// The asset is null here, so the current sprite is kept.
			SouvenirSlotData data = new SouvenirSlotData(Amount + 1, Needed, null);
			progress.Increase();
			UpdateWithData(data, true);
		}

		public void UpdateWithData(SouvenirSlotData data, bool increaseMode = false)
		{
			// A default value, whose needed amount is 0, is rejected.
			Assert.IsFalse(data.Equals(default(SouvenirSlotData)), "data.Equals(default(SouvenirSlotData))");
			Amount = data.Amount;
			Needed = data.NeededAmount;

			if(!increaseMode)
				progress.Init(Needed, Amount);

			if (data.Asset != null) {
				collected.sprite = data.Asset.collectedAsset;
				collected.SetNativePivot();
			}
			collected.enabled = true;
		}
		#endregion
	}
}
