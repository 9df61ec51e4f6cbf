/*
 * Displays a row of gift boxes and lets the player open one for free and buy further openings with
 * gold. It grants each gift's collectables and goods, then animates the rewards away on close.
 * UpdatePopup resets state and fills a command queue that Update advances each frame, and OnEnable
 * may append an automatic opening when there is a single box. The openings table tracks how many
 * boxes may be opened and how many have been, and UpdateContent derives button visibility from it
 * after each change. When the popup came from a win, closing uploads granted collectables and
 * progress and leaves the level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using JetBrains.Annotations;
using Belrino.Extension;
using Belrino.FTUE;
using Belrino.Mahjong.AnalyticsDataDispatching;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
/// <summary>
/// Input for the gift popup: either a fixed list of gifts indexed by box, or winPUData from which a
/// gift is generated for each opening.
/// </summary>
public class GiftPuData : PopupBase.PopupDataBase
{
	public WinPuData winPUData;
	public List<GiftData> gifts;
	public int giftCount;
	public GoodAquiredTracking trackingType;
	public GiftColor color;
}

[RequireComponent(typeof(Animator))]
public class PopupGift : PopupBase
{
	private const string DogGiftLocTag = "dog_reached";
	private const string SelectGiftLocTag = "pu_gift_select";
	private const string AutoSelectGiftLocTag = "pu_gift_autoSelect";

	/// <summary>
	/// Horizontal spacing of boxes; box i sits at x = 162 * i.
	/// </summary>
	private const float DistanceBetweenItems = 162;

	/// <summary>
	/// OnEnable raises collectibleTarget by this amount, and ClosePU moves it back down with a
	/// bounce.
	/// </summary>
	private const float targetOffsetY = 150;

	[SerializeField]
	private CanvasGroup canvasGroup;
	
	[SerializeField]
	private GiftBox giftPrefab;

	[SerializeField]
	private RectTransform giftsAnchor;

	[SerializeField] 
	private RectTransform giftsAnchorSlots;

	[SerializeField]
	private GameObject claimButtonGO;

	[SerializeField]
	private Button claimButton;

	[SerializeField]
	private Transform collectibleTarget;

	[SerializeField]
	private Transform goldTarget;

	[SerializeField]
	private Text selectText;

	[SerializeField]
	private GameObject[] HideInHiddenModeGos;

	[SerializeField]
	private Image background;

	/// <summary>
	/// When set, gold buttons open extra boxes without charging.
	/// </summary>
	[SerializeField]
	private bool isTesting;

	/// <summary>
	/// Guards ClosePU against running twice; reset in OnDisable.
	/// </summary>
	private bool isClosing;

	private GiftPuData giftPUData;
	/// <summary>
	/// Sequences box appearance and openings; advanced by Update each frame.
	/// </summary>
	private CommandLibrary.CommandQueue queue;
	/// <summary>
	/// True for a single-box popup until OnEnable's queued auto opening clears it. While it is
	/// true, TriggerGift enqueues no opening.
	/// </summary>
	private bool autoOpen;
	private bool hiddenMode;

	private List<GiftBox> giftBoxes;
	/// <summary>
	/// Reward icons from opened boxes; they fly to targets on close and are destroyed in OnDisable.
	/// </summary>
	private List<IIconContainer> items;
	/// <summary>
	/// Distinct collectable IDs granted so far, uploaded in LastCloseStep.
	/// </summary>
	private List<int> grantedCollectables;

	private int totalGifts;

	/// <summary>
	/// Normal allows one free opening. Gold starts with none and gains one per purchase, with no
	/// practical cap. Opened counts the boxes opened under each type.
	/// </summary>
	private readonly Dictionary<OpenType, OpenDefinition> openings = new Dictionary<OpenType, OpenDefinition>{
		{OpenType.Normal, new OpenDefinition {Opened = 0, Openable = 1, Maximum = 1}},
		{OpenType.Gold, new OpenDefinition {Opened = 0, Openable = 0, Maximum = int.MaxValue}},
	};


	private static UIContextManager UIContext { get { return DataFramework.Instance.UiContextManager; } }
	private static VirtualGoodsHandler VGHandler { get { return DataFramework.Instance.VirtualGoodsHandler; } }

	/// <summary>
	/// Setting it also hides the background and the listed objects; Slots gifts turn it on.
	/// </summary>
	private bool HiddenMode {
		get { return hiddenMode; }
		set {
			hiddenMode = value;
			background.enabled = !value;
			Array.ForEach(HideInHiddenModeGos, h => h.SetActive(!value));
		}
	}

	private int OpenedCount { get {return openings.Values.Sum(o => o.Opened);} }
	private int OpenableCount { get { return openings.Values.Sum(o => o.Openable); } }


	public void OnBuyButtonClicked(int index) {
		// Hidden first so the button can't be pressed again while the purchase runs; restored if
		// the purchase fails.
		giftBoxes[index].GoldButton.gameObject.SetActive(false);

		if (isTesting) {
			openings[OpenType.Gold].Openable++;
			TriggerGift(index);
			return;
		}

		var result = VGHandler.BuyProduct(GetBuyGiftProduct(), GoodAquiredTracking.Silent, false);
		if (result == VirtualGoodsHandler.ConsumeVirtualGoodResponseType.Successful) {
			openings[OpenType.Gold].Openable++;
			TriggerGift(index);
		} else {
			giftBoxes[index].GoldButton.gameObject.SetActive(true);
		}
		ProcessResult(result);
	}

	public override void SetButtonsInteractable(bool interactable) {
		base.SetButtonsInteractable(interactable);
		if (interactable) {
			// Refreshes the gold and claim buttons whenever interaction is re-enabled.
			UpdateContent();
		}
	}

	/// <summary>
	/// With win data, uploads granted collectables when the list is not empty and progress on level
	/// advancement, stops coroutines and leaves the level as a win before closing. Without win data
	/// it only closes.
	/// </summary>
	private void LastCloseStep(bool closeLevel)
	{
		var winPU = giftPUData.winPUData;

		if (winPU != null)
		{
			if (!grantedCollectables.IsEmpty_NewImplementation())
			{
				UserData.UploadCollectablesSpecific(winPU.level.WorldLevelIndex.worldIndex,
					grantedCollectables.ToArray());
			}

			if (UserProgress.HasLevelAdvancement(winPU.progress))
			{
				UserData.UploadProgressSpecific(UserData.Progress.MaxWorld, UserData.Progress.MaxLevel);
			}

			StopAllCoroutines();
			winPU.levelStarter.LeaveLevel(LeaveLevelType.Win, winPU.progress);
			base.ClosePU(closeLevel);
		}
		else
		{
			base.ClosePU(closeLevel);
		}
	}

	public override void ClosePU(bool closeLevel) {
		// Ignored while already closing, e.g. the claim button pressed while a hidden-mode auto
		// close is queued.
		if (isClosing) return;
		isClosing = true;

		claimButtonGO.SetActive(false);

		// Only gift icons animate; when there are none the popup closes at once.
		if (items.Any(i => i is GiftIconContainer)) {
			var queue = new CommandLibrary.CommandQueue();

			// Undoes OnEnable's raise; collectables fly to this lowered point.
			var targetPos = collectibleTarget.position - new Vector3 {y = targetOffsetY};
			queue.Enqueue(CommandLibrary.Commands.MoveTo(collectibleTarget, targetPos, 
				0.7f, CommandLibrary.Ease.OutBounce(), false));

			queue.Enqueue(CommandLibrary.Commands.Do(() => {
				AudioController.Instance.PlayAudio(SoundEffectType.ScorePointFlying);
			}));

			var parallels = new List<CommandLibrary.CommandDelegate>();
			items.ForEach(i => {
				// Currency and powerup icons fly to goldTarget and everything else to the
				// collectable target, each shrinking to 0.2 scale and then hiding.
				var targetPosition = i.IconGroupType == IconGroupType.Currency || i.IconGroupType == IconGroupType.Powerup
					? goldTarget.transform.position : targetPos;
				if (i is GiftIconContainer) {
					parallels.Add(CommandLibrary.Commands.MoveTo(i.transform, targetPosition, 0.5, CommandLibrary.Ease.InOutSin()));
					parallels.Add(CommandLibrary.Commands.Sequence(
						CommandLibrary.Commands.ScaleTo(i.transform, 0.2f, 0.5, CommandLibrary.Ease.InBack()),
						CommandLibrary.Commands.Do(() => { i.gameObject.SetActive(false); })));
				}
			});


			queue.Enqueue(CommandLibrary.Commands.Parallel(parallels.ToArray()));
			// Releases the currency animation hold set in GrantGifts before the final close step.
			queue.Enqueue(CommandLibrary.Commands.Do(() => InterfaceCurrency.HoldAnimation = false));
			queue.Enqueue(CommandLibrary.Commands.Do(() => { LastCloseStep(closeLevel); }));

			// This local queue runs in a coroutine, separate from the field queue that Update
			// drives.
			StartCoroutine(queue.WaitTillFinished());
		} else {
			LastCloseStep(closeLevel);
		}
	}
		

	protected override void OnDisable() {
		// Clearing queue stops Update from advancing it. Boxes and reward icons are destroyed so
		// the next UpdatePopup starts empty.
		queue = null;
		HiddenMode = false;
		autoOpen = false;
		giftPUData = null;
		isClosing = false;

		for (var i = 0; i < giftBoxes.Count; i++) {
			Destroy(giftBoxes[i].gameObject);
		}
		giftBoxes.Clear();

		for (var i = 0; i < items.Count; i++) {
			Destroy(items[i].gameObject);
		}
		items.Clear();

		base.OnDisable();
	}
		
	protected override void UpdatePopup(PopupDataBase @newData) {
		Assert.IsTrue(@newData is GiftPuData, "data is GiftPuData");
		giftPUData = (GiftPuData) @newData;

		OnClose = giftPUData.onClose;

		// Fresh containers each time the popup is shown; OnDisable empties them.
		queue = new CommandLibrary.CommandQueue();
		giftBoxes = new List<GiftBox>();
		items = new List<IIconContainer>();
		grantedCollectables = new List<int>();

		totalGifts = giftPUData.giftCount;

		// Resets so Normal can open Maximum (1) box and Gold none.
		openings.Foreach(kvp => {
			kvp.Value.Opened = 0;
			kvp.Value.Openable = kvp.Key == OpenType.Normal ? kvp.Value.Maximum : 0;
		});

		// A single box opens by itself through the opening queued in OnEnable.
		autoOpen = totalGifts == 1;

		// Dog gifts use the dog text. Slots gifts switch to hidden mode with no text. All others
		// either ask the player to select or say the box opens automatically.
		if (giftPUData.color == GiftColor.Dog) {
			selectText.text = ScriptLocalization.Get(DogGiftLocTag);
		} else if (giftPUData.color == GiftColor.Slots) {
			HiddenMode = true;
			selectText.text = string.Empty;
		} else {
			selectText.text = ScriptLocalization.Get(autoOpen ? AutoSelectGiftLocTag : SelectGiftLocTag);
		}

		ClearOldContent();
		CreateGifts();
		UpdateContent();

		if (FTUEManager.Instance.IsRunningFTUE<LandMarkFixedFTUE>()) {
			// Wraps the close callback so the caller's callback runs first, then LandMarkFixedFTUE
			// is stepped.
			var oldOnClose = OnClose;
			OnClose = () => {
				if (oldOnClose != null) {
					oldOnClose();
				}
				FTUEManager.Instance.StepCurrentFTUE<LandMarkFixedFTUE>(new LandMarkFixedFTUEData());
			};
		}
	}

	private void ClearOldContent() {
		giftsAnchor.gameObject.ClearChildren();
	}

	private void CreateGifts() {
		for (var i = 0; i < giftPUData.giftCount; i++) {
			// Copied so each listener and queued action captures its own box index rather than the
			// shared loop variable.
			var index = i;

			var gift = UnityEngine.Object.Instantiate(giftPrefab);
			gift.gameObject.SetActive(false);

			var anchor = HiddenMode ? giftsAnchorSlots : giftsAnchor;
			// In hidden mode boxes are parented to the slots anchor, otherwise to the regular
			// anchor.
			gift.Button.transform.SetParent(anchor, false);
			(gift.Button.transform as RectTransform).anchoredPosition = new Vector2 {x = DistanceBetweenItems * i};

			gift.Button.onClick.AddListener(() => OnGiftClicked(index));
			gift.GoldButton.onClick.AddListener(() => OnBuyButtonClicked(index));
			gift.Color = giftPUData.color;

			giftBoxes.Add(gift);

			// Boxes appear one after another: activation, then, outside hidden mode, a falling
			// sound with pitch 1 + 0.1 * index and a 0.2 s pause.
			queue.Enqueue(CommandLibrary.Commands.Do(() => gift.gameObject.SetActive(true)));
			if (!HiddenMode) {
				queue.Enqueue(CommandLibrary.Commands.Do(() =>
					AudioController.Instance.PlayAudio(SoundEffectType.GiftFallDown, 1f + 0.1f * index, 0, 0.6f, 0f)));
				queue.Enqueue(CommandLibrary.Commands.WaitForSeconds(0.2));
			}
		}

		// resize giftsAnchor so the boxes will always be centered
		var sizeDelta = giftsAnchor.sizeDelta;
		// The width spans from the first box to the last, e.g. 3 boxes give 162 * 2 = 324, so the
		// row stays centered.
		sizeDelta.x = DistanceBetweenItems * (giftPUData.giftCount - 1);
		giftsAnchor.sizeDelta = sizeDelta;
	}

	private void OnGiftClicked(int index) {
		// A box reacts to one click only. A visible gold button turns the click into a purchase;
		// otherwise the box opens only while openings remain.
		giftBoxes[index].Button.onClick.RemoveAllListeners();
		if (giftBoxes[index].GoldButton.gameObject.activeSelf) {
			OnBuyButtonClicked(index);
		} else if (OpenedCount < OpenableCount) {
			TriggerGift(index);
		}
	}

	private void TriggerGift(int index) {
		// Uses the supplied gift for this box when a list exists, otherwise generates one from the
		// win level. Only the first opening passes the level's progress flags.
		GiftData gift = null;
		if (giftPUData.gifts != null) {
			gift = giftPUData.gifts[index];
		} else {
			var progress = OpenedCount == 0 ? giftPUData.winPUData.progress : UserProgress.ProgressType.None;
			// Integer division by 20, e.g. level index 47 gives gate 2.
			var gate = giftPUData.winPUData.level.WorldLevelIndex.levelIndex / 20;
			gift = giftPUData.winPUData.level.CreateGift(UIContext.CurrentWorldData,
				UserData.Progress.Worlds[UIContext.CurrentWorldIndex].Collection,  gate, progress,
				giftPUData.winPUData.level.AbsoluteLevelNumber);
		}

		if (!autoOpen) {
			// Input is blocked immediately, before the queued opening runs, so no other box can be
			// clicked in the meantime.
			canvasGroup.interactable = false;
			queue.Enqueue(CommandLibrary.Commands.Do(() => {
				// no interactions allowed from now on
				canvasGroup.interactable = false;

				// Goods are randomized using the number of collectables in the gift before the box
				// shows them.
				gift.product.RandomizeGoods(GameConfig.GameConfiguration, gift.collectables.Count());
				ShowGiftEffect(gift, index);

				// Granting happens in the same queued step as the opening effect.
				GrantGifts(gift);

				// interactions play a role again
				canvasGroup.interactable = true;
			}));
		}

		if (HiddenMode) {
			// Hidden mode closes itself three seconds after an opening.
			queue.Enqueue(CommandLibrary.Commands.WaitForSeconds(3));
			queue.Enqueue(CommandLibrary.Commands.Do(() => {
				ClosePU(false);
			}));
		}
	}

	private void ShowGiftEffect(GiftData gift, int index) {
		Action onGiftOpened = () => GiftOpened(index);
		// The last argument is true when only one box exists.
		giftBoxes[index].Open(gift.collectables, gift.product.goods, onGiftOpened, giftBoxes.Count() == 1);
	}

	private void GiftOpened(int index) {
		// Collected here so ClosePU can fly them to their targets.
		items.AddRange(giftBoxes[index].RewardsGold);
		items.AddRange(giftBoxes[index].RewardsPowerups);
		items.AddRange(giftBoxes[index].RewardsSouvenirs);

		UpdateContent();
	}

	private void GrantGifts(GiftData gift) {
		// Spends a free opening first, then a bought one; throws when neither has room left.
		if (openings[OpenType.Normal].Opened < openings[OpenType.Normal].Openable) {
			openings[OpenType.Normal].Opened++;
		} else if (openings[OpenType.Gold].Opened < openings[OpenType.Gold].Openable) {
			openings[OpenType.Gold].Opened++;
		} else {
			throw new UnityException("No more gifts are openable!");
		}

		if (!gift.collectables.IsNullOrEmpty()) {
			var collection = UserData.Progress.Worlds[UIContext.CurrentWorldIndex].Collection;
			foreach (var collectableID in gift.collectables) {
				// Each ID is recorded once for upload, but its amount grows for every occurrence
				// in the gift.
				if (!grantedCollectables.Contains(collectableID)) {
					grantedCollectables.Add(collectableID);
				}
				// Progress flags accumulate into winPUData.progress by reference and are used
				// later when leaving the level.
				collection.IncreaseCollectableAmount(collectableID, UIContext.CurrentWorldData,
					ref giftPUData.winPUData.progress);
			}
		}

		UserData.Consumables.UpdateVirtualGoods(gift.product.goods, false);
		UserData.Progress.UpdateVirtualGoods(gift.product.goods);

		if (giftPUData.trackingType != GoodAquiredTracking.Silent)
		{
			// Holds the currency counter animation when gold was received; the OR keeps any
			// earlier hold.
			InterfaceCurrency.HoldAnimation |= gift.product.goods.gold.count > 0;

			var analytics = new AnalyticsItemReceivedData(gift.product.goods, giftPUData.trackingType.ToString());
			if (analytics.HasAnySendableData)
				Analytics.FireItemReceived(analytics, AnalyticsFireMode.Instant);
		}
	}

	private void UpdateContent() {
		// Buy buttons need at least one opened box and more than one box; the select text shows
		// while openings remain.
		var clickable = OpenedCount > 0 && totalGifts > 1;

		var buyable = OpenedCount < OpenableCount;
		selectText.gameObject.SetActive(buyable);

		var winPU = giftPUData.winPUData;
		// Extra boxes can be bought when gold openings are below the cap, total openings are below
		// the box count, and the win level exceeds the configured minimum. Example: 3 boxes, 1
		// free box opened, no gold openings: 1 < 3 and all openings are used, so unopened boxes
		// show buy buttons.
		var extraAvailable = openings[OpenType.Gold].Openable < openings[OpenType.Gold].Maximum
			&& OpenableCount < totalGifts;
		extraAvailable &= winPU != null && winPU.level.AbsoluteLevelNumber > GameConfig.UI.giftPopup.minimumLevelIndexToBuy;
		var buyButtonAvailable = clickable && extraAvailable && !buyable;

		giftBoxes.ForEach(b => {
			if (b != null) {
				b.GoldButton.gameObject.SetActive(buyButtonAvailable && !b.IsOpen);
				// The price reflects the next purchase, because the product depends on the current
				// gold Openable count.
				b.GoldPriceText.text = GetBuyGiftProduct().price.gold.ToString();
			}
		});

		// ClaimButton Update
		var opened = OpenedCount == OpenableCount;
		// Claim is available once every allowed opening has been used; hidden mode never shows the
		// button.
		claimButton.interactable = opened;
		claimButtonGO.SetActive(opened && !HiddenMode);
	}

	private void Update() {
		// Null before UpdatePopup and after OnDisable.
		if (queue != null) {
			queue.Update(UnityEngine.Time.deltaTime);
		}
	}

    void OnEnable() {
        // Moves the collectible target so that the collectible will end up in the middle of the screen
		collectibleTarget.transform.position += new Vector3 {y = targetOffsetY};

		// Expects UpdatePopup to have already set autoOpen and queue. autoOpen is cleared before
		// TriggerGift(0) runs so that the opening is actually enqueued; the 0.75 s wait is skipped
		// in hidden mode.
		if (autoOpen) {
			if(!HiddenMode)
				queue.Enqueue(CommandLibrary.Commands.WaitForSeconds(0.75f));
			queue.Enqueue(CommandLibrary.Commands.Do(() => autoOpen = false));
            queue.Enqueue(CommandLibrary.Commands.Do(() => TriggerGift(0)));
		}
	}

    void Awake() {
		Assert.IsTrue(canvasGroup != null, "canvasGroup != null");
		Assert.IsTrue(giftPrefab != null, "giftPrefab != null");
		Assert.IsTrue(giftsAnchor != null, "giftsAnchor != null");
		Assert.IsTrue(selectText != null, "selectText != null");
		Assert.IsTrue(goldTarget != null, "goldTarget != null");
		Assert.IsTrue(claimButton != null, "claimButton != null");
		Assert.IsTrue(claimButtonGO != null, "claimButtonGO != null");
		Assert.IsTrue(collectibleTarget != null, "collectibleTarget != null");
	}

	#region BuyButton Logic
	public void OpenShop() {
		// popup closing on purpose
		popupManager.ShowPU(PopupType.Shop, OpenFlags.None, new ShopPopupData {closeAfterPurchase = true});
	}

	/// <summary>
	/// Only insufficient gold needs handling here, by opening the shop; other results do nothing.
	/// </summary>
	private void ProcessResult(VirtualGoodsHandler.ConsumeVirtualGoodResponseType result) {
		switch (result) {
			case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.Successful:
				break;
			case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.InsufficentQuantity:
				OpenShop();
				break;
		}
	}

	private GameConfiguration.Product GetBuyGiftProduct() {
		// The product id depends on how many gold openings were already bought, so each extra box
		// can map to a different product and price.
		var productId = GameConfig.UI.giftPopup.GetExtraGiftProductId(openings[OpenType.Gold].Openable);
		var product = GameConfig.GameConfiguration.GetProductById(productId);
		Assert.IsTrue(product != null, "product != null");
		Assert.IsTrue(product.goods.gift.count > 0, "product.goods.gift.count > 0");
		return product;
	}
	#endregion

	/// <summary>
	/// Opened counts boxes opened, Openable is how many are allowed, and Maximum caps Openable.
	/// </summary>
	private class OpenDefinition
	{
		public int Opened { get; set; }
		public int Openable { get; set; }
		public int Maximum { get; set; }
	}

	private enum OpenType
	{
		Normal,
		Gold,
	}
}
}
