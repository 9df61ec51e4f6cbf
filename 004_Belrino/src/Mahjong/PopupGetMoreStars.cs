/*
 * Popup that shows the collected-amount string from its GetMoreStarsPUData. When the find button
 * is pressed, it raises the static QueriedStars event and then closes itself.
 */
using System;
using UnityEngine;

using UnityEngine.Assertions;
using TMPro;

namespace Belrino.Mahjong
{
	public class PopupGetMoreStars : PopupBase
	{
		[SerializeField]
		TMP_Text collectedAmount = null;
		public static event EventHandler QueriedStars = null;

		GetMoreStarsPUData data = null;

		public void OnFindButtonPressed() {
			if (QueriedStars != null)
				QueriedStars(this, EventArgs.Empty);
			ClosePU(false);
		}

		protected override void OnDisable () {
			// Puts the data's onClose into OnClose before the base teardown runs. UpdatePopup must
			// have run first, because data stays null until then.
			OnClose = data.onClose;

			base.OnDisable ();
		}

		protected override void UpdatePopup(PopupDataBase newData) {
			// Any other data type fails this assertion. The as-cast would then leave data null.
			Assert.IsTrue(newData is GetMoreStarsPUData, "newData is GetMoreStarsPUData");
			data = newData as GetMoreStarsPUData;
			
			collectedAmount.text = data.collectedAmountString;
		}

		void Awake() {
			Assert.IsTrue(collectedAmount != null, "collectedAmount != null");
		}
	}
}
