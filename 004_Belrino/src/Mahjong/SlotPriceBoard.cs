/*
 * Shows one row of the slot price table: one symbol per image position, then the reward icon and
 * its amount. UpdateContent reads sprites through the WSProvider given to Init, so Init must run
 * first.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Assertions;
using Belrino.Extension;

namespace Belrino.Mahjong
{
	//--------------------------------------------------------------------------
	public class SlotPriceBoard : MonoBehaviour
	{
		//----------------------------------------------------------------------

		//-- Serialized  --------------------------------------------------------
		[SerializeField]
		private Image[] prices;
		[SerializeField]
		private Image rewardImage;
		[SerializeField]
		private TextMeshProUGUI amount;

		#region Properties

		private WSProvider WSProvider { get; set; }

		#endregion

		public void Init(WSProvider wsProvider)
		{
			Assert.IsTrue(wsProvider != null, $"{nameof(wsProvider)} != null");
			WSProvider = wsProvider;
		}

		public void UpdateContent(PopupSlotMachine.WinningDefinition definition, GameConfiguration.Product.Goods goods)
		{
			Assert.IsTrue(definition != null, $"{nameof(definition)} != null");
			Assert.IsTrue(goods != null, $"{nameof(goods)} != null");

			// The first RequiredAmount positions show the symbol and the rest show Any; for Gold-2
			// with three images that gives Gold, Gold, Any.
			for (int i = 0; i < prices.Length; ++i)
			{
				var priceImage = WSProvider[i < definition.RequiredAmount ? 
					definition.RequiredWinningSymbol : PopupSlotMachine.WS.Any];
				Assert.IsTrue(priceImage != null);

				prices[i].sprite = priceImage.sprite;
				prices[i].rectTransform.sizeDelta =  priceImage.rectTransform.sizeDelta;

            }

			// Picks the first good with a positive count; each Prices entry sets one good.
			var reward = goods.GetAllGoodsWithWS().FirstOrDefault(g => g.Key.count > 0);
			
			if (reward.Value != PopupSlotMachine.WS.Gold)
			{
				var rewardSpriteImage = WSProvider[reward.Value];
				Assert.IsTrue(rewardSpriteImage != null);
				rewardImage.overrideSprite = rewardSpriteImage.sprite;
			}
			else
			{
				// A null override falls back to the Image's own sprite, which is what gold shows.
				rewardImage.overrideSprite = null;
			}
			amount.text  = reward.Key.count.ToString();
		}
	}
}
