/*
 * Drives one tile-set card in the tile-set popup. TileSetId pulls sprites, the localized name,
 * special styling and the purchase product from config, while the other setters toggle the check,
 * lock, completion and buy-frame visuals. SetProgress shows the butterfly progress bar
 * immediately. IncreaseProgress builds a command sequence that blocks buttons, animates the fill
 * and counter and, once the goal is reached, shows a reward message. A timer refreshed about once
 * a second counts down the event; when it ends, the progress bar gives way to a buy button and
 * lock, unless the set is already owned.
 */
using System.Collections.Generic;
using System.Linq;
using CommandLibrary;
using Opencoding.CommandHandlerSystem;

using Belrino.Mahjong.AnalyticsDataDispatching;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

using TMPro;


namespace Belrino.Mahjong {
	public class TileSetItem : MonoBehaviour {
		[SerializeField]
		private GameObject regularGo;
		[SerializeField]
		private TextMeshPro amountText;
		[SerializeField]
		private Image amountFilling;
		[SerializeField]
		private SpriteRenderer tiles;
		[SerializeField]
		private SpriteRenderer banner;
		[SerializeField]
		private TextMeshPro setName;
		[SerializeField]
		private TextMeshPro timerText;

		[SerializeField]
		private GameObject checkGo;
		[SerializeField]
		private GameObject stoneGo;
		[SerializeField]
		private GameObject barGo;
		[SerializeField]
		private GameObject buyFrame;
		[SerializeField]
		private GameObject timerGo;

		[SerializeField]
		private TileSetsAssets tileSets;

		[SerializeField]
		private Sprite specialFrameSprite;
		[SerializeField]
		private Sprite speciaProgressSprite;
		[SerializeField]
		private Sprite speciaCheckZoneSprite;

		[SerializeField]
		private SpriteRenderer frameImage;
		[SerializeField]
		private SpriteRenderer progressImage;
		[SerializeField]
		private SpriteRenderer checkZoneImage;
		[SerializeField]
		private SpriteRenderer lockImage;
		[SerializeField]
		private SpriteRenderer sittingButterflyImage;

		[SerializeField]
		private Button button;

		[SerializeField]
		private bool test = false;

		private bool selected;
		private bool complete;
		private bool locked;
		private bool special;

		private GameConfiguration.Product product;
		/// <summary>
		/// The timer text is refreshed on this interval in seconds rather than every frame.
		/// </summary>
		private static readonly float TimeBetweenUpdates = 1f;
		private float timeUntilUpdate = TimeBetweenUpdates;

		private int collected;
		private int goal;

		/// <summary>
		/// Target of a pending IncreaseProgress, or -1 when there is none. OnDisable uses it to
		/// jump straight to the final value.
		/// </summary>
		private int increaseToAmount = -1;

		private int tileSetId;

		private static VirtualGoodsHandler VGHandler { get { return DataFramework.Instance.VirtualGoodsHandler; } }
		private static GameConfigBehaviour GameConfig { get { return DataFramework.Instance.GameConfig; } }

		/// <summary>
		/// Setting false leaves the current sprites unchanged. Only true swaps in the special
		/// frame, progress and check-zone sprites, and the last two only when those renderers are
		/// assigned.
		/// </summary>
		public bool IsSpecial {
			get { return special; }
			set {
				special = value;
				if (value) {
					frameImage.sprite = specialFrameSprite;
					if (progressImage != null)
						progressImage.sprite = speciaProgressSprite;
					if (checkZoneImage != null)
						checkZoneImage.sprite = speciaCheckZoneSprite;
				}
			}
		}

		/// <summary>
		/// Expects the id to exist in the tile-set assets and twice in the popup config, since each
		/// lookup result is dereferenced directly. The name's loc key is "tileSet_" plus the
		/// entry's locTagId.
		/// </summary>
		public int TileSetId {
			get { return tileSetId; }
			set {
				tileSetId = value;
				var generalData = tileSets.GetTileSetById(value);
				var setData = DataFramework.Instance.GameConfig.UI.tileSetsPopup.tileSets.Find(t => t.tileSetId == value);
				tiles.sprite = generalData.stones;
				banner.sprite = generalData.banner;
				setName.text = I2.Loc.ScriptLocalization.Get("tileSet_" + setData.locTagId);
				IsSpecial = setData.isSpecial;

				var productId = DataFramework.Instance.GameConfig.GameConfiguration.ui.tileSetsPopup.tileSets.Find(p => p.tileSetId == tileSetId).productId;
				product = DataFramework.Instance.GameConfig.GameConfiguration.GetProductById(productId);
			}
		}

		public int SortingId { get; set; }

		public ILevelStartLocation LevelStarter { get; set; }

		/// <summary>
		/// A complete card hides the buy frame, the stone overlay and the amount text; setting
		/// false shows all three again.
		/// </summary>
		public bool Complete {
			get { return complete; }
			set {
				complete = value;
				buyFrame.SetActive(!value);
				stoneGo.SetActive(!value);
				amountText.gameObject.SetActive(!value);
			}
		}

		/// <summary>
		/// Places the buy frame at one fixed anchored position when the progress bar is visible,
		/// and at another when it is not.
		/// </summary>
		public void ShowBuyButton() {
			buyFrame.SetActive(true);

			Vector2 withProgressPos = new Vector2(0.52f, -0.4115f);
			Vector2 withoutProgressPos = new Vector2(-1.25f, -0.933f);
			(buyFrame.transform as RectTransform).anchoredPosition = barGo.activeSelf ? withProgressPos : withoutProgressPos;
		}

		/// <summary>
		/// Adds a full interval instead of resetting it, so time overshot in Update carries into
		/// the next tick. When the event's seconds run out, it clears the butterfly settings and
		/// hides the timer and progress. It then shows the buy button and lock unless the set is
		/// already owned.
		/// </summary>
		private void UpdateTimeText() {
			timeUntilUpdate += TimeBetweenUpdates;
			// Seconds are cast to int before the TimeSpan is built, so 59.8 shows as 59 seconds.
			var timeLeft = new System.TimeSpan(0, 0, (int)DataFramework.Instance.UserData.Settings.ButterflyEventSecondsLeft);
			timerText.text = TimeHelper.GenerateTimeString(string.Empty, timeLeft, string.Empty, false);

			if (DataFramework.Instance.UserData.Settings.ButterflyEventSecondsLeft <= 0) {
				DataFramework.Instance.UserData.ClearButterflySettings();
				timerGo.SetActive(false);
				HideProgress();
				if (!DataFramework.Instance.UserData.Progress.HasTileSet(TileSetId)) {
					ShowBuyButton();
					lockImage.enabled = true;
				} else {
					buyFrame.SetActive(false);
				}
			}
		}

		private void Update() {
			if (test) {
				goal = 20;
				test = false;
				IncreaseProgress(collected + 5);
			}

			// The countdown ticks only while the timer text object is active.
			if (timerText != null && timerText.gameObject.activeSelf) {
				timeUntilUpdate -= Time.deltaTime;

				if (timeUntilUpdate <= 0f) {
					UpdateTimeText();
				}
			}
		}

		public bool Selected {
			get { return selected; }
			set {
				selected = value;
				if (checkGo != null) {
					checkGo.SetActive(value);
				}
			}
		}

		/// <summary>
		/// An active buy frame takes priority. Otherwise the set becomes selected only if it is id
		/// 0 or already owned, and every card then updates its check mark through the handler
		/// registered in Awake.
		/// </summary>
		public void OnClicked() {
			if (buyFrame.activeSelf) {
				OnBuyButtonClicked();
			} else if (TileSetId == 0 || DataFramework.Instance.UserData.Progress.HasTileSet(TileSetId)) {
				DataFramework.Instance.UserData.Settings.SelectedTileSetId = TileSetId;
			}
		}

		/// <summary>
		/// Turning the timer on refreshes the text at once instead of waiting for the next Update
		/// tick.
		/// </summary>
		public void SetActiveTimer(bool active) {
			timerGo.SetActive(active);
			if (active)
				UpdateTimeText();
		}

		public bool Locked {
			get { return locked; }
			set {
				locked = value;
				lockImage.enabled = value;
			}
		}

		public int Collected {
			get { return collected; }
		}

		public int Goal {
			get { return goal; }
		}

		/// <summary>
		/// Returns a command for the caller to run; only increaseToAmount is set now. The target is
		/// clamped to the goal. The fill lasts 0.1 s per missing item, clamped to 0.1–1 s, and the
		/// label steps up one item every 0.1 s. Example: collected 5, goal 20 and argument 9 give 4
		/// missing items, a 0.4 s fill to 0.45, and labels 6/20 to 9/20 at 0.1–0.4 s.
		/// </summary>
		public CommandDelegate IncreaseProgress(int collected) {
			this.increaseToAmount = System.Math.Min(collected, goal);
			int missing = increaseToAmount - this.collected;

			var filling = new List<CommandDelegate>();
			filling.Add(Commands.ChangeTo(new Ref<float>(() => amountFilling.fillAmount, val => amountFilling.fillAmount = val), (float)increaseToAmount / goal, Mathf.Clamp(missing * 0.1f, min: 0.1f, max: 1f), null));
			filling.AddRange(Enumerable.Range(1, System.Math.Max(0, missing)).Select(ind => Commands.Sequence(
				Commands.WaitForSeconds(0.1f * ind),
				Commands.Do(() => {
					amountText.text = (this.collected + ind).ToString() + '/' + goal;
				})
			)));

			var steps = new List<CommandDelegate> {
				Commands.Do(() => {
					DataFramework.Instance.ButtonBlockManager.BlockButtons(true, Belrino.UI.ButtonTag.None);
				}),
				Commands.WaitForSeconds(0.5f),
				Commands.Parallel(filling.ToArray()),
				Commands.Do(() => {
					this.collected = increaseToAmount;
					increaseToAmount = -1;
				})
			};
			// This test uses the unclamped argument. Butterfly settings are cleared as soon as the
			// command is built, while the reward popup runs only near the end of the sequence.
			if (collected >= goal) {
				DataFramework.Instance.UserData.ClearButterflySettings();
				steps.Add(Commands.Do(FinishedCeremony));
			}
			// Unblocking is the last step, so buttons stay blocked through the fill and any reward
			// popup.
			steps.Add(Commands.Do(DataFramework.Instance.ButtonBlockManager.UnBlockButtons));
			return Commands.Sequence(steps.ToArray());
		}

		/// <summary>
		/// Fills the localized "got set" message with the set's localized name and shows it with
		/// background rays.
		/// </summary>
		private void FinishedCeremony() {
			var setData = GameConfig.UI.tileSetsPopup.tileSets.Find(t => t.tileSetId == TileSetId);
			PopupManager.Instance.ShowPU(PopupType.Message, OpenFlags.ShowBGRays, new MessageData {
				messageType = PopupMessageType.Notice,
				uniqueMessage = string.Format(I2.Loc.ScriptLocalization.Get("pu_message_gotSet"), I2.Loc.ScriptLocalization.Get("tileSet_" + setData.locTagId))
			});
		}

		/// <summary>
		/// The wording depends on whether the event progress bar is showing, and the gold price
		/// fills the text's placeholder. Option 2 buys and option 1 cancels; both close the popup
		/// first.
		/// </summary>
		public void OnBuyButtonClicked() {
			var queryText = barGo.activeSelf ? "pu_buyTileSet_event" : "pu_buyTileSet_noEvent";
			PopupManager.Instance.ShowPU(PopupType.YesNo, OpenFlags.None, new YesNoData {
				locaIdHeader = "pu_buyTileSet_header",
				locaIdOption2 = "pu_buyTileSet_buy",
				locaIdOption1 = "pu_buyTileSet_cancel",
				localizedOverrideText = string.Format(I2.Loc.ScriptLocalization.Get(queryText), product.price.gold),
				onOption2 = () => {
					PopupManager.Instance.ClosePU(false);
					var result = VGHandler.BuyProduct(product, GoodAquiredTracking.Silent, false);
					ProcessResult(result);
				},
				onOption1 = () => PopupManager.Instance.ClosePU(false)

			});
		}

		/// <summary>
		/// Only success and insufficient quantity are handled; other responses leave the card
		/// unchanged. On success the card is shown as owned with its event visuals hidden, then
		/// tile sets are uploaded, InitButterEvent is called and analytics are fired.
		/// </summary>
		private void ProcessResult(VirtualGoodsHandler.ConsumeVirtualGoodResponseType result) {
			switch (result) {
			case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.Successful:
				buyFrame.SetActive(false);
				Complete = true;
				lockImage.enabled = false;
				barGo.SetActive(false);
				timerGo.SetActive(false);
				sittingButterflyImage.enabled = false;
				DataFramework.Instance.UserData.UploadTileSetsSpecific();
				DataFramework.Instance.UserData.InitButterEvent();
				DataFramework.Instance.AnalyticsDataDispatcher.FireTileSetClaimed(new AnalyticsTileSetData {
					TileSetId = TileSetId
				});
				break;
			case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.InsufficentQuantity:
				OpenShop();
				break;
			}
		}

		public void OpenShop() {
			var data = new ShopPopupData();
			data.hidePreviousPus = false;
			PopupManager.Instance.ShowPU(PopupType.Shop, OpenFlags.None, data);
		}

		/// <summary>
		/// Stores collected clamped to goal, which later IncreaseProgress calls build on. It also
		/// shows the bar and the sitting butterfly.
		/// </summary>
		public void SetProgress(int collected, int goal) {
			this.goal = goal;
			this.collected = System.Math.Min(collected, goal);

			barGo.SetActive(true);
			sittingButterflyImage.enabled = true;

			amountText.text = collected + "/" + goal;
			amountFilling.fillAmount = (float)collected / goal;
		}

		/// <summary>
		/// Hides the stone overlay as well as the bar and the butterfly.
		/// </summary>
		public void HideProgress() {
			sittingButterflyImage.enabled = false;
			barGo.SetActive(false);
			stoneGo.SetActive(false);
		}

		/// <summary>
		/// The handler is subscribed in Awake, so it stays attached while the card is disabled;
		/// OnDestroy removes it.
		/// </summary>
		private void Awake() {
			Assert.IsTrue(regularGo != null, "regularGo != null");
			Assert.IsTrue(setName != null, "setName != null");
			Assert.IsTrue(banner != null, "banner != null");
			Assert.IsTrue(tiles != null, "tiles != null");

			Assert.IsTrue(tileSets != null, "tileSets != null");

			Assert.IsTrue(specialFrameSprite != null, "specialFrameSprite != null");
			Assert.IsTrue(speciaProgressSprite != null, "speciaProgressSprite != null");
			Assert.IsTrue(speciaCheckZoneSprite != null, "speciaCheckZoneSprite != null");
			Assert.IsTrue(frameImage != null, "frameImage != null");

			DataFramework.Instance.UserData.Settings.SelectedTileSetIdChanged += OnSetChanged;

		}

		private void OnSetChanged(Setting setting) {
			Selected = DataFramework.Instance.UserData.Settings.SelectedTileSetId == TileSetId;
		}

		/// <summary>
		/// If a progress animation was pending, the bar snaps to its target so the card isn't left
		/// half-filled, and the marker is reset.
		/// </summary>
		private void OnDisable() {
			StopAllCoroutines();

			if (increaseToAmount >= 0) {
				SetProgress(increaseToAmount, goal);
				increaseToAmount = -1;
			}
		}

		/// <summary>
		/// Skips unsubscribing when DataFramework.IsNull, because reaching UserData needs the
		/// instance.
		/// </summary>
		private void OnDestroy() {
			if (!DataFramework.IsNull) {
				DataFramework.Instance.UserData.Settings.SelectedTileSetIdChanged -= OnSetChanged;
			}
		}

	}
}
