/*
 * Offers to buy every missing souvenir of the current world for gold, or to jump to a level where
 * a single missing one can be found. UpdatePopup fills one slot per requested collectable index
 * and shows the price, which is the missing count times the configured price per souvenir. On
 * success, a purchase raises each collectable to its required count, uploads the changes and any
 * level progress, closes the popup and reports the unlocked progress. Lacking gold opens the shop
 * instead. Slot buttons either fire a find event or, if no unlocked level offers the souvenir,
 * close and show a notice that reopens this popup.
 */
using System.Collections.Generic;
using System.Linq;
using Belrino.Extension;
using I2.Loc;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	public class GetAllPUData : PopupBase.PopupDataBase
	{
		/// <summary>
		/// Collectable indices in the current world; slot i shows collectables[i], so there must
		/// not be more indices than souvenirSlots.
		/// </summary>
		public int[] collectables;
	}

	public class PopupGetAll : PopupBase
	{
		private const string NoSouvenirsLocTag = "pu_message_noLevelForSouvenir";

		[SerializeField] private RectTransform souvenirsRectTransform;
		[SerializeField] private Text priceText;
		[SerializeField] private SouvenirSlot[] souvenirSlots;

		private GetAllPUData data;

		private static UIContextManager UIContext
		{
			get { return DataFramework.Instance.UiContextManager; }
		}

		private static VirtualGoodsHandler VGHandler
		{
			get { return DataFramework.Instance.VirtualGoodsHandler; }
		}

		private static WorldSetting CurrentWorldProgress
		{
			get { return UserData.Progress.Worlds[UIContext.CurrentWorldIndex]; }
		}

		private static WorldData CurrentWorldData
		{
			get { return UIContext.CurrentWorldData; }
		}

		public void OnBuyButtonPressed()
		{
			// The product id embeds the missing count, e.g. "GetAll x 3", and the gold price is
			// computed when the button is pressed.
			var product = new GameConfiguration.Product
			{
				id = "GetAll x " + GetMissingSouvenirsCount(),
				price = new GameConfiguration.Product.Price { gold = GetPriceForMissingSouvenirs() },
			};
			var result = VGHandler.BuyProduct(product, GoodAquiredTracking.Silent);
			ProcessResult(result);
		}

		protected override void UpdatePopup(PopupDataBase newData)
		{
			Assert.IsTrue(newData is GetAllPUData, "newData is GetAllPUData");
			data = (GetAllPUData)newData;
			// The caller's close callback is adopted here, and the find and purchase paths replace
			// or clear it before closing.
			OnClose = data.onClose;
			UpdateSlots();
			priceText.text = GetPriceForMissingSouvenirs().ToString();
		}

		private int GetMissingSouvenirsCount()
		{
			int count = 0;
			foreach(var c in data.collectables)
			{
				// Claimed collectables count as complete and add nothing.
				if(!CurrentWorldProgress.Collection.Collectables[c].Claimed)
				{
					count+= UIContext.CurrentWorldData.GetCollectibleData(c).count;
					// Adds required minus owned, e.g. 5 needed and 2 owned adds 3; the total is
					// clamped at zero.
					count-= CurrentWorldProgress.Collection.Collectables[c].Amount;
				}
			}
			return System.Math.Max(0, count);
		}

		private int GetPriceForMissingSouvenirs()
		{			
			return GetMissingSouvenirsCount() * GameConfig.GameConfiguration.pricePerSouvenir;
		}

		private void UpdateSlots()
		{
			for (int i = 0; i < data.collectables.Length; ++i)
			{
				UpdateSlot(souvenirSlots[i], data.collectables[i]);
			}
		}

		private void UpdateSlot(SouvenirSlot slot, int collectableIndex)
		{
			var currentSlot = CurrentWorldProgress.Collection.Collectables[collectableIndex];
			var coll = UIContext.CurrentWorldData.GetCollectibleData(collectableIndex);
			// A claimed slot shows as full regardless of the stored amount.
			var souvenirCount = currentSlot.Claimed ? coll.count : currentSlot.Amount;
			slot.UpdateWithData(new SouvenirSlotData(souvenirCount, coll.count, UIContext.CurrentWorldAssets.GetSouvenier((uint)collectableIndex)));

			// Old listeners are removed so that re-showing the popup does not stack find handlers.
			slot.Button.onClick.RemoveAllListeners();
			slot.Button.interactable = souvenirCount < coll.count;

			if (souvenirCount < coll.count)
			{
				slot.Button.onClick.AddListener(() => OnFindButtonPressed(collectableIndex));
			}
		}

		private void OnFindButtonPressed(int collectableIndex)
		{
			bool canFind = CanFindSouvenir(collectableIndex);
			if (canFind)
			{
				PopupSouvenirs.FireFindCollectable(collectableIndex);
				// Cleared so that closing runs no callback after the find event has fired.
				OnClose = null;
			}
			else
			{
				// Closing then shows a notice over a cleared stack, and dismissing the notice
				// reopens this popup with the same data.
				OnClose = () =>
				{
					popupManager.ShowPU(PopupType.Message, OpenFlags.ClearStack, new MessageData
					{
						messageType = PopupMessageType.Notice,
						uniqueMessage = ScriptLocalization.Get(NoSouvenirsLocTag),
						afterClose = () =>
						{
							popupManager.ShowPU(PopupType.GetAll, OpenFlags.ClearStack, data);
						}
					});

                };
			}
			ClosePU(false);
		}

		private void Awake()
		{
			Assert.IsTrue(souvenirsRectTransform != null, "souvenirsRectTransform != null");
			Assert.IsTrue(priceText != null, "priceText != null");
			Assert.IsFalse(souvenirSlots.IsNullOrEmpty(), "souvenirSlots.IsNullOrEmpty()");
		}

		private void ProcessResult(VirtualGoodsHandler.ConsumeVirtualGoodResponseType result)
		{
			switch (result)
			{
				case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.Successful:
					// Progress flags from every increment are ORed together to decide which
					// uploads and events follow.
					UserProgress.ProgressType progressType = UserProgress.ProgressType.None;
					List<int> collectableIndices = new List<int>();
					foreach (var col in data.collectables)
					{
						// Each collectable is increased one step at a time until its amount
						// reaches the required count, and each index is recorded only once for the
						// upload.
						while (CurrentWorldProgress.Collection.Collectables[col].Amount < 
							UIContext.CurrentWorldData.GetCollectibleData(col).count)
						{
							if (!collectableIndices.Contains(col))
							{
								collectableIndices.Add(col);
							}
							progressType |= CurrentWorldProgress.Collection.IncreaseCollectableAmount(col, UIContext.CurrentWorldData);
						}
					}
					UserData.UploadCollectablesSpecific(UIContext.CurrentWorldIndex, collectableIndices.ToArray());
					// Level progress is uploaded only when an increment advanced the player's
					// level.
					if (UserProgress.HasLevelAdvancement(progressType))
					{
						UserData.UploadProgressSpecific(UserData.Progress.MaxWorld, UserData.Progress.MaxLevel);
					}
					// OnClose is cleared before closing so the caller's callback does not run
					// after a purchase.
					OnClose = null;
					ClosePU(false);
					PopupSouvenirs.FireProgressUnlocked(progressType);
					break;
				// Without enough gold the shop opens, set to close after a purchase; other
				// responses do nothing.
				case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.InsufficentQuantity:
					PopupManager.Instance.ShowPU(PopupType.Shop, OpenFlags.None, new ShopPopupData
					{
						closeAfterPurchase = true
					});
					break;
			}
		}

		private static bool CanFindSouvenir(int collectableIndex)
		{
			// A souvenir can be found if any unlocked level of the current world lists it as
			// acquirable.
			return Enumerable.Range(0, CurrentWorldData.Levels.Length)
				.Any(i =>
					CurrentWorldProgress.Levels[i].Unlocked &&
					CurrentWorldData.AcquirableCollectables(i).Contains(collectableIndex));
		}
	}
}
