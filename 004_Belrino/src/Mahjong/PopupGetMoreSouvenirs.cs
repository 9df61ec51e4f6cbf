/*
 * Shows how many of one world collectable the player still lacks, prices the missing amount in
 * gold, and either buys it or sends the player toward a level that can drop it. UpdatePopup stores
 * the popup data that every other method reads, so it must run before any button handler. A
 * successful purchase fills the collectable to its full count, uploads the change and may announce
 * unlocked progress. Too little gold opens the shop instead.
 */
using System;
using System.Linq;
using I2.Loc;
using Belrino.FTUE;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
public class PopupGetMoreSouvenirs : PopupBase
{
	// We need to use a string instead of ScriptLocalization.Get calls directly, because the Get function can't be called from a Unity constructor, and MonoBehaviour.Reset is not called for popups (it's simply never called)
	private const string NoSouvenirsLocTag = "pu_message_noLevelForSouvenir";

	[SerializeField]
	private Text priceText;

	[SerializeField]
	private SouvenirSlot souvenirSlot;

	[SerializeField]
	private GameObject findButton;

	/// <summary>
	/// Set by UpdatePopup; colData.index selects the collectable and colData.count is the amount
	/// needed to complete it.
	/// </summary>
	private GetMoreSouvenirsPUData data;


	private static UIContextManager UIContext { get { return DataFramework.Instance.UiContextManager; } }
	private static VirtualGoodsHandler VGHandler { get { return DataFramework.Instance.VirtualGoodsHandler; } }

	/// <summary>
	/// Progress for the world the UI currently shows, using the same index as CurrentWorldData.
	/// </summary>
	private WorldSetting CurrentWorldProgress { get { return UserData.Progress.Worlds[UIContext.CurrentWorldIndex]; } }
	private WorldData CurrentWorldData { get { return UIContext.CurrentWorldData; } }


	private void OnEnable() {
		// Steps ClosedBarrierReachedFTUE only while it is running, handing it the find button.
		if (FTUEManager.Instance.IsRunningFTUE<ClosedBarrierReachedFTUE>()) {
			FTUEManager.Instance.StepCurrentFTUE<ClosedBarrierReachedFTUE>(new ClosedBarrierReachedFTUEData() {
				button = findButton.GetComponentInChildren<Button>(),
			});
		}
	}

	public void OnBuyButtonPressed() {
		// The id embeds the missing count, e.g. 3 missing gives "GetMoreSouvenirs x 3", and the
		// gold price is that count times pricePerSouvenir.
		var product = new GameConfiguration.Product {
			id = "GetMoreSouvenirs x " + GetMissingSouvenirsCount(),
			price = new GameConfiguration.Product.Price {
				gold = GetPriceForMissingSouvenirs(),
			}
		};

		var result = VGHandler.BuyProduct(product, GoodAquiredTracking.Silent, false);
		ProcessResult(result);
	}

	public void OnFindButtonPressed() {
		if (CanFindSouvenir(data.colData.index)) {
			PopupSouvenirs.FireFindCollectable(data.colData.index);
			OnClose = null; // set null so that the FindCollectable action isn't fired twice
		} else {
			// No unlocked level can drop this collectable, so after this popup closes a notice is
			// shown, and closing the notice reopens this popup with the same data.
			OnClose = () => {
				popupManager.ShowPU(PopupType.Message, OpenFlags.ClearStack,
					new MessageData {
						messageType = PopupMessageType.Notice,
						uniqueMessage = ScriptLocalization.Get(NoSouvenirsLocTag),
						afterClose = () => {
							popupManager.ShowPU(PopupType.GetMoreSouvenirs, OpenFlags.ClearStack, data);
						}
					});
			};
		}

		ClosePU(false);
	}

	protected override void UpdatePopup(PopupDataBase @newData) {
		Assert.IsTrue(@newData is GetMoreSouvenirsPUData, "newData is GetMoreSouvenirsPUData");
		data = (GetMoreSouvenirsPUData) @newData;

		// Caller's close callback; the purchase and find paths replace or clear it before closing.
		OnClose = data.onClose;

		UpdateSlot(souvenirSlot, data.colData);
		priceText.text = GetPriceForMissingSouvenirs().ToString();
	}

	/// <summary>
	/// For an unclaimed collectable this returns count minus owned amount, e.g. count 5 and amount
	/// 2 gives 3. A claimed one counts as 0 missing.
	/// </summary>
	private int GetMissingSouvenirsCount() {
		var souvenirsMissing = 0;
		if (!CurrentWorldProgress.Collection.Collectables[data.colData.index].Claimed) {
			souvenirsMissing += data.colData.count;
			souvenirsMissing -= CurrentWorldProgress.Collection.Collectables[data.colData.index].Amount;
		}

		return souvenirsMissing;
	}

	private int GetPriceForMissingSouvenirs() {
		return GetMissingSouvenirsCount() * GameConfig.GameConfiguration.pricePerSouvenir;
	}

	private void UpdateSlot(SouvenirSlot slot, CollectableData data) {
		// A claimed collectable shows as complete (count of count); otherwise the owned amount is
		// shown.
		var amount = CurrentWorldProgress.Collection.Collectables[data.index].Claimed
			? data.count : CurrentWorldProgress.Collection.Collectables[data.index].Amount;

		slot.UpdateWithData(new SouvenirSlotData(amount, data.count,
			UIContext.CurrentWorldAssets.GetSouvenier((uint) data.index)));
	}

	private void Awake() {
		Assert.IsTrue(priceText != null, "priceText != null");
		Assert.IsTrue(souvenirSlot != null, "souvenirSlot != null");
		Assert.IsTrue(findButton != null, "findButton != null");
	}


	/// <summary>
	/// Results other than Successful and InsufficentQuantity leave the popup open and do nothing.
	/// </summary>
	private void ProcessResult(VirtualGoodsHandler.ConsumeVirtualGoodResponseType result) {
		switch (result) {
			case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.Successful:
				var progress = UserProgress.ProgressType.None;
				var collectableIndex = data.colData.index;
				// Raises the amount one call at a time until it reaches count, OR-ing each call's
				// progress flags so any gate or world unlock is kept.
				while (CurrentWorldProgress.Collection.Collectables[collectableIndex].Amount < data.colData.count) {
					progress |= CurrentWorldProgress.Collection
						.IncreaseCollectableAmount(collectableIndex, UIContext.CurrentWorldData);
				}

				var levelSouvenirFaleDroppedBefore = progress.HasFlag(UserProgress.ProgressType.GateUnlocked)
					|| progress.HasFlag(UserProgress.ProgressType.SecondGateUnlocked)
					|| progress.HasFlag(UserProgress.ProgressType.NextWorldUnlocked);

				// Only this collectable is uploaded; progress is uploaded only when the flags show
				// a level advancement.
				UserData.UploadCollectablesSpecific(UIContext.CurrentWorldIndex, new[] {collectableIndex});
				if (UserProgress.HasLevelAdvancement(progress)) {
					UserData.UploadProgressSpecific(UserData.Progress.MaxWorld, UserData.Progress.MaxLevel);
				}

				// Cleared so the caller's close callback does not run after a purchase.
				OnClose = null;
				ClosePU(false);

				// The unlock notice fires only after the popup has been closed.
				if (levelSouvenirFaleDroppedBefore) {
					PopupSouvenirs.FireProgressUnlocked(progress);
				}
				break;
			case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.InsufficentQuantity:
				// popup closing on purpose
				PopupManager.Instance.ShowPU(PopupType.Shop, OpenFlags.None,
					new ShopPopupData {closeAfterPurchase = true});
				break;
		}
	}

	private bool CanFindSouvenir(int collectableIndex) {
		// True when at least one level of the current world is unlocked and can yield this
		// collectable. Progress levels are indexed by the world data's level indices.
		return Enumerable.Range(0, CurrentWorldData.Levels.Length).Any(i => 
			CurrentWorldProgress.Levels[i].Unlocked
			&& CurrentWorldData.AcquirableCollectables(i).Contains(collectableIndex));
	}
}
}
