/*
 * Fills one challenge row from a Challenge and turns a press of its claim button into a gift. Init
 * must run before any press, since OnClaimPressed reads the stored challenge; the popup the press
 * opens carries the reward product's goods.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	/// <summary>
	/// One row of the challenges popup: the task, the progress towards its goal and the claim
	/// button, active once the goal is reached. Claiming shows the slot's reward product, whose
	/// goods the gift effect grants.
	/// </summary>
	public class ChallengeItem : MonoBehaviour
	{
		private const string LocTagPrefix = "pu_challenge_";

		[SerializeField] private TMP_Text descriptionText;
		[SerializeField] private TMP_Text progressText;
		[SerializeField] private Image progressBar;
		[SerializeField] private Button claimButton;

		private Challenge challenge;

		private static GameConfigBehaviour GameConfig
		{
			get { return DataFramework.Instance.GameConfig; }
		}

		public void Init(Challenge challenge, int index)
		{
			this.challenge = challenge;

			// The localization key is the prefix plus the type's lower-case name, so type Score
			// reads pu_challenge_score, with the goal amount filled in as its first argument.
			descriptionText.text = string.Format(ScriptLocalization.Get(LocTagPrefix + challenge.Type.ToString().ToLowerInvariant()), challenge.GoalAmount);
			progressText.text = challenge.Collected + "/" + challenge.GoalAmount;
			// A goal of 5 with 3 collected fills 0.6; a zero goal keeps the bar empty instead of
			// dividing by it.
			progressBar.fillAmount = challenge.GoalAmount > 0 ? (float)challenge.Collected / challenge.GoalAmount : 0f;
			claimButton.interactable = challenge.Collected >= challenge.GoalAmount;
		}

		public void OnClaimPressed()
		{
			if (challenge.Claimed || challenge.Collected < challenge.GoalAmount)
			{
				return;
			}

			var productId = GameConfig.UI.challenges.productIds[challenge.ChallengeLevel];
			var product = GameConfig.GameConfiguration.GetProductById(productId);
			// Marked before the popup opens, so a second press returns at the check above.
			challenge.Claimed = true;

			// The gift type counts up from Challange1 by the challenge level, the same index that
			// picked the product.
			PopupManager.Instance.ShowPU(PopupType.GiftEffect, OpenFlags.None, new GiftEffectData
			{
				gift = new GiftData
				{
					goods = product.goods,
					giftType = GiftType.Challange1 + challenge.ChallengeLevel,
					productId = product.id
				},
				trackingType = GoodAquiredTracking.Challenge
			});
		}

		private void Awake()
		{
			Assert.IsTrue(descriptionText != null, "descriptionText != null");
			Assert.IsTrue(progressText != null, "progressText != null");
			Assert.IsTrue(progressBar != null, "progressBar != null");
			Assert.IsTrue(claimButton != null, "claimButton != null");
			claimButton.onClick.AddListener(OnClaimPressed);
		}
	}
}
