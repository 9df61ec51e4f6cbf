/*
 * Runs the gift-picking part of the win popup. InjectData resets the state and must come before
 * Begin, which spawns the gift boxes and queues their staggered drop. The main queue is advanced
 * from Update and dropped on disable. The first gift clicked is free, and each later one goes
 * through a gold purchase priced by the config's extra-gift products. Each opened gift is built by
 * the level, shown on its box and granted to the user's collection and goods. UpdateContent
 * refreshes the buy text, box visuals and continue button after each opening.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CommandLibrary;

using I2.Loc;

using TMPro;

using Belrino.Mahjong.AnalyticsDataDispatching;

using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

using Belrino.Extension;
using static Belrino.Mahjong.UserProgress;

namespace Belrino.Mahjong
{
	public class WinPUGiftSection : MonoBehaviour
	{
		const string SelectGiftLocTag = "pu_gift_select";
		const float DistanceBetweenItems = 174f;
		const float targetOffsetY = 150f;

		[SerializeField]
		WinPUCollectionContainer souvenirs;
		[SerializeField]
		GiftBox giftPrefab;
		[SerializeField]
		TMP_Text selectText;
		[SerializeField]
		TMP_Text buyText;
		[SerializeField]
		RectTransform giftsAnchor;

		[SerializeField]
		Button contButton;
		[SerializeField]
		Image contButtonImage;
		[SerializeField]
		Sprite contButtonSpriteActive;
		[SerializeField]
		Sprite contButtonSpriteInActive;
		[SerializeField]
		TMP_Text contText;
		[SerializeField]
		Material contTextMaterialActive;
		[SerializeField]
		Material contTextMaterialInActive;
		[SerializeField]
		CanvasGroup collectionCanvasGroup;

		GiftsData giftData;
		CommandQueue queue;
		PopupBase basePU;
		List<GiftBox> giftBoxes;
		/// <summary>
		/// Holds the distinct collectable IDs granted while this popup is open, for the single
		/// upload in SyncCollectables.
		/// </summary>
		List<int> grantedCollectables;
		int totalGifts;
		Canvas particleReferenceCanvas;
		/// <summary>
		/// Holds one flag per gift slot. OpenedCount counts the true entries, so it is 0 before any
		/// gift opens and equals giftCount once all are open.
		/// </summary>
		bool[] giftIndexOpened;

		static UIContextManager UIContext { get { return DataFramework.Instance.UiContextManager; } }
		static VirtualGoodsHandler VGHandler { get { return DataFramework.Instance.VirtualGoodsHandler; } }
		static UserDataBehaviour UserData { get { return DataFramework.Instance.UserData; } }
		static GameConfigBehaviour GameConfig { get { return DataFramework.Instance.GameConfig; } }
		protected static AnalyticsDataDispatcher Analytics { get { return DataFramework.Instance.AnalyticsDataDispatcher; } }

		FBFriendsRanking fbFriendRankings{ get { return PopupManager.Instance.FBFriendsRanking; } }

		public void Clean()
		{
			giftBoxes.ForEach(g => g.Clean());
		}
		public class GiftsData
		{
			public WinPuData winPUData;
			public int giftCount;
			public GoodAquiredTracking trackingType;
		}
		int OpenedCount {
			get {
				int opened = 0;
				for (int i = 0; i < giftIndexOpened.Length; ++i) {
					if (giftIndexOpened[i]) {
						++opened;
					}
				}

				return opened;
			}
		}
		int OpenableCount { get { return OpenedCount - giftIndexOpened.Length; } }

		enum OpenType
		{
			Normal,
			Gold
		}

		class OpenDefinition
		{
			public int Opened { get; set; }
			public int Openable { get; set; }
			public int Maximum { get; set; }
		}

		/// <summary>
		/// Buys the next extra gift. With one gift open the product index is OpenedCount - 1 = 0,
		/// and with two open it is 1, matching the prices UpdateContent shows. The gold button is
		/// hidden during the purchase and shown again if the purchase fails. Not having enough
		/// currency also opens the shop.
		/// </summary>
		public void OnBuyButtonClicked (int index) {
			Assert.IsTrue(giftIndexOpened[index] == false, "giftIndexOpened[" + index + "]==false");
			if (giftIndexOpened[index]) {
				return;
			}

			giftBoxes[index].GoldButton.gameObject.SetActive(false);

			VirtualGoodsHandler.ConsumeVirtualGoodResponseType result = VGHandler.BuyProduct(GetBuyGiftProduct(OpenedCount - 1), GoodAquiredTracking.Silent, false);
			if (result == VirtualGoodsHandler.ConsumeVirtualGoodResponseType.Successful) {
				TriggerGift(index);
			} else {
				giftBoxes[index].GoldButton.gameObject.SetActive(true);
			}
			if(result == VirtualGoodsHandler.ConsumeVirtualGoodResponseType.InsufficentQuantity)
			{
				OpenShop();
			}

		}

		public void RemoveGiftGlows()
		{
			giftBoxes.ForEach(g => g.EndGlow());
		}
		// State Management & Common Methods
		void OnDisable ()
		{
			// Clearing the queue stops Update from running leftover commands. Destroying the boxes
			// means the next InjectData and Begin start from an empty list.
			queue = null;
			giftData = null;

			for (int i = 0; i < giftBoxes.Count; ++i) {
				Destroy(giftBoxes[i].gameObject);
			}
			giftBoxes.Clear();
		}

		public void InjectData(GiftsData data, PopupBase basePU, Canvas particleReferenceCanvas)
		{
			this.particleReferenceCanvas = particleReferenceCanvas;
			giftData = data;
			this.basePU = basePU;
			// A new queue is made for each showing of the popup. Update advances it every frame
			// while it is non-null.
			queue = new CommandQueue();

			// only load souvenirs on normal level
			if (!giftData.winPUData.progress.PlayedButterFlyLevel)
			{
				souvenirs.InjectLevelData(giftData.winPUData.level);
				// The missing-souvenir count is stored before any gift is granted. GrantGifts
				// later records the count after granting, so the two can be compared.
				giftData.winPUData.progress.MissingSouvenireCountOld = souvenirs.GetMissingSouvenirsCount();
			}

			giftBoxes = new List<GiftBox>();
			grantedCollectables = new List<int>();
			totalGifts = giftData.giftCount;

			// All slots start unopened, and the continue button stays inactive until UpdateContent
			// sees an opened gift.
			giftIndexOpened = new bool[totalGifts];

			selectText.text = ScriptLocalization.Get(SelectGiftLocTag);
			contButton.enabled = false;
			contButtonImage.sprite = contButtonSpriteInActive;
			contText.fontSharedMaterial = contTextMaterialInActive;
		}

		void OnEnable()
		{
			// The texts and the collection start invisible. Begin and ChangeRankingWithSouveniers
			// fade them in.
			buyText.alpha = 0;
			selectText.alpha = 0;
			collectionCanvasGroup.alpha = 0;
		}

		public void Begin()
		{
			CreateGifts ();
			UpdateContent ();
			// Butterfly levels skip the select prompt, just as InjectData skips loading souvenirs
			// for them.
			if (!giftData.winPUData.progress.PlayedButterFlyLevel) {
				FadeText(selectText);
			}
		}

		void FadeText(TMP_Text text, bool fadeOut = false)
		{
			int target = fadeOut ? 0 : 1;
			// The fade uses its own short-lived queue run as a coroutine, so the 0.3 second fade
			// does not wait behind the gift commands in the main queue.
			CommandQueue queue = new CommandQueue();
			queue.Enqueue(Commands.AlphaTo(text, target, 0.3f));

			StartCoroutine(queue.WaitTillFinished());
		}

		public void SyncCollectables(int worldIndex)
		{
			if (!grantedCollectables.IsEmpty()) {
				UserData.UploadCollectablesSpecific(worldIndex, grantedCollectables.ToArray());
			}
		}

		void CreateGifts()
		{
			for (int i = 0; i < giftData.giftCount; ++i) {
				int index = i;
				// Each box starts hidden and is shown later by the queue. The local copy of index
				// gives each click listener its own slot number instead of the shared loop
				// variable.
				GiftBox gift = Instantiate(giftPrefab);
				gift.gameObject.SetActive(false);
				gift.Button.enabled = true;
				gift.Button.interactable = true;
				gift.Button.transform.SetParent(giftsAnchor, false);
				(gift.Button.transform as RectTransform).anchoredPosition = new Vector2
				{
					x = DistanceBetweenItems * i
				};

				gift.Button.onClick.AddListener(delegate {
					OnGiftClicked(index);
				});
				gift.GoldButton.onClick.AddListener(delegate {
					OnBuyButtonClicked(index);
				});
				gift.GiftType = GiftType.LevelWon1;

				giftBoxes.Add(gift);

				queue.Enqueue(Commands.Do(() =>
				{
					gift.gameObject.SetActive(true);
				}));

				queue.Enqueue(Commands.Do(() =>
				{
					// The second argument grows by 0.1 per index, giving 1.0, 1.1 and 1.2 for
					// three gifts. The 0.2 second wait that follows staggers each drop.
					AudioController.Instance.PlayAudio(SoundEffectType.GiftFallDown, 1 + 0.1f * index, 0, 0.6f);
				}));

				queue.Enqueue(Commands.WaitForSeconds(0.2f));
			}

			Vector2 size = giftsAnchor.sizeDelta;
			// The anchor is widened to span from the first box to the last: 174 * (3 - 1) = 348
			// for three gifts.
			size.x = DistanceBetweenItems * (giftData.giftCount - 1);
			giftsAnchor.sizeDelta = size;
		}

		void ChangeRankingWithSouveniers()
		{
			// The ranking slides 550 units down while the collection fades in over 0.45 seconds.
			// Afterwards the ranking is hidden and its local position is set 550 above that
			// target.
			Vector3 rankingTargetPos = fbFriendRankings.transform.localPosition + new Vector3 () {
				y = -550f
			};

			fbFriendRankings.transform.SetParent(PopupManager.Instance.transform);
			CommandQueue queue = new CommandQueue();
			queue.Enqueue(
				Commands.Parallel(
					Commands.MoveTo(fbFriendRankings.transform, rankingTargetPos, 0.3f, Ease.InSin()),
					Commands.AlphaTo(collectionCanvasGroup, 1, 0.45f)
				)
			);
			queue.Enqueue(Commands.Do(() => {
				fbFriendRankings.gameObject.SetActive(false);
				fbFriendRankings.transform.localPosition = rankingTargetPos - new Vector3 () {
					y = -550f
				};
			}));

			StartCoroutine(queue.WaitTillFinished());
		}

		void OnGiftClicked(int index)
		{
			// Only the first gift opens on a plain click, and on a normal level that click also
			// swaps the ranking for the souvenir collection. Later clicks act only while that
			// box's gold button is showing, and then take the purchase path.
			bool firstGift = OpenedCount == 0;
			if (firstGift && !giftData.winPUData.progress.PlayedButterFlyLevel) {
				ChangeRankingWithSouveniers();
			}

			if (firstGift) {
				TriggerGift(index);
			} else if (giftBoxes[index].GoldButton.gameObject.activeSelf) {
				OnBuyButtonClicked(index);
			}
		}

		void TriggerGift(int index)
		{
			Assert.IsTrue(giftIndexOpened[index] == false, "giftIndexOpened[" + index + "]==false");
			giftBoxes[index].Button.onClick.RemoveAllListeners();
			if (giftIndexOpened[index]) {
				return;
			}

			// The popup's buttons stay off until the box calls GiftOpened at the end of its
			// opening.
			basePU.SetButtonsInteractable(false);

			GiftData gift = null;
			// Only the first gift receives the level's real progress; later gifts get a default
			// ProgressStruct.
			ProgressStruct progressStruct = OpenedCount == 0 ? giftData.winPUData.progress : new ProgressStruct();
			// Integer division groups levels in twenties: levelIndex 45 gives gate 2.
			int gate = giftData.winPUData.level.WorldLevelIndex.levelIndex / 20;
			if (giftData.winPUData.progress.PlayedButterFlyLevel)
			{
				// OpenedCount is read before this slot is marked, so the first gift passes 0 and
				// the second passes 1.
				gift = giftData.winPUData.level.CreateButterflyGift((uint)OpenedCount);
			}
			else
			{

				gift = giftData.winPUData.level.CreateLevelGift(UIContext.CurrentWorldData,
				UserData.Progress.Worlds[UIContext.CurrentWorldIndex].Collection,
				gate,
				progressStruct,
				giftData.winPUData.level.AbsoluteLevelNumber,
				(uint)OpenedCount);
			}

			giftIndexOpened[index] = true;

			// Showing and granting are queued, so they wait for any earlier queued commands, such
			// as the boxes' drop.
			queue.Enqueue(Commands.Do(() => {
				ShowGiftEffect(gift, index);
				GrantGifts(gift);
			}));
		}

		void ShowGiftEffect(GiftData gift, int index)
		{
			// Making the box the last sibling draws the opening box above its neighbours.
			giftBoxes[index].transform.SetAsLastSibling();
			giftBoxes[index].Open(souvenirs, gift.collectables, gift.goods, GiftOpened, 0.5f, true, particleReferenceCanvas);
		}

		void GiftOpened()
		{
			basePU.SetButtonsInteractable(true);
			UpdateContent();
		}

		void GrantGifts(GiftData gift)
		{
			if (!gift.collectables.IsNullOrEmpty()) {
				CollectionSetting worldCollection = UserData.Progress.Worlds[UIContext.CurrentWorldIndex].Collection;
				foreach (int id in gift.collectables) {
					// grantedCollectables holds each ID only once, but the world collection amount
					// rises for every occurrence. A gift listing the same ID twice therefore adds
					// 2.
					if (!grantedCollectables.Contains(id)) {
						grantedCollectables.Add(id);
					}

					worldCollection.IncreaseCollectableAmount(id, UIContext.CurrentWorldData);
				}
			}

			// The same goods are applied to both the consumables and the progress.
			UserData.Consumables.UpdateVirtualGoods(gift.goods);
			UserData.Progress.UpdateVirtualGoods(gift.goods);

			if (giftData.trackingType != GoodAquiredTracking.Silent) {
				// The OR keeps HoldAnimation set once any tracked gift has carried gold.
				InterfaceCurrency.HoldAnimation |= gift.goods.gold.count > 0;
				AnalyticsItemReceivedData itemReceivedData = new AnalyticsItemReceivedData(gift.goods, giftData.trackingType.ToString(), gift.productId);
				if (itemReceivedData.HasAnySendableData) {
					Analytics.FireItemReceived(itemReceivedData);
				}
			}

			// This count is recorded after every grant, so it ends as the count after the last
			// opened gift.
			if (!giftData.winPUData.progress.PlayedButterFlyLevel)
				giftData.winPUData.progress.MissingSouvenireCountNew = souvenirs.GetMissingSouvenirsCount();
		}

		public void UpdateContent()
		{
			WinPuData levelWonData = giftData.winPUData;
			// The buy option needs at least one opened gift and a level above the configured
			// minimum.
			bool buyOptionAvailable = OpenedCount > 0 && levelWonData != null && levelWonData.level.AbsoluteLevelNumber > GameConfig.UI.giftPopup.minimumLevelIndexToBuy;

			if (levelWonData.level.AbsoluteLevelNumber > GameConfig.UI.giftPopup.minimumLevelIndexToBuy)
			{
				// With one gift open, the buy text fades in with the price of extra product 0.
				// With two open it shows product 1's price, and with three open it fades out.
				switch (OpenedCount)
				{
					case 1:
						FadeText(buyText);
						// this happens at a point where it's already incremented by one because we already got one gift free
						buyText.text = string.Format(ScriptLocalization.Get("pu_win_buyMore"), GetBuyGiftProduct(0).price.gold);
						break;
					case 2:
						buyText.text = string.Format(ScriptLocalization.Get("pu_win_buyMore"), GetBuyGiftProduct(1).price.gold);
						break;
					case 3:
						FadeText(buyText, true);
						break;
				}

				giftBoxes.ForEach(delegate(GiftBox b) {
					if (b != null) {
						// Unopened boxes show the gold button only when buying is available. They
						// are upgraded to the gift-2 or gift-3 look depending on how many gifts
						// are already open.
						b.GoldButton.gameObject.SetActive(buyOptionAvailable && b.IsOpen == false);
						if (b.IsOpen == false) {
							switch (OpenedCount) {
								case 1:
									b.IncreaseToGift2();
									break;
								case 2:
									b.IncreaseToGift3();
									break;
								default:
									b.GiftType = GiftType.LevelWon1;
									break;
							}
						}
					}
				});
			}

			// Continuing becomes possible once at least one gift is open.
			bool continueButtonEnabled = OpenedCount > 0;
			contButton.enabled = continueButtonEnabled;
			contButtonImage.sprite = continueButtonEnabled ? contButtonSpriteActive : contButtonSpriteInActive;
			contText.fontSharedMaterial = continueButtonEnabled ? contTextMaterialActive : contTextMaterialInActive;

		}

		void Update()
		{
			// The main queue advances only here, by frame time, so nothing more runs after
			// OnDisable sets it to null.
			if (queue != null) {
				queue.Update(Time.deltaTime);
			}
		}

		void Awake()
		{
			Assert.IsTrue(giftPrefab != null, "giftPrefab != null");
			Assert.IsTrue(giftsAnchor != null, "giftsAnchor != null");
			Assert.IsTrue(selectText != null, "selectText != null");
			Assert.IsTrue(buyText != null, "buyText != null");
		}

		public void OpenShop()
		{
			PopupManager.Instance.ShowPU(PopupType.Shop, OpenFlags.None, new ShopPopupData());
		}

		private GameConfiguration.Product GetBuyGiftProduct(int giftNumber)
		{
			// Maps the extra gift number to a product ID through the gift popup config, then looks
			// the product up. The asserts require the product to exist and to contain at least one
			// gift.
			string productId = GameConfig.UI.giftPopup.GetExtraGiftProductId(giftNumber);
			GameConfiguration.Product product = GameConfig.GameConfiguration.GetProductById(productId);

			Assert.IsTrue(product != null, "product != null");
			Assert.IsTrue(product.goods.gift.count > 0, "product.goods.gift.count > 0");

			return product;
		}

	}
}
