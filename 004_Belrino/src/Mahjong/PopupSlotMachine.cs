/*
 * Runs a slot machine popup in which a spin costs one spin token, or first buys one with gold. The
 * popup spins the serialized wheels, reads the symbol each wheel stopped on, and pays out every
 * price-table entry whose symbol count matches exactly. Prices is the static table of winning
 * definitions and rewards. InitItems builds one board per entry, and CreateWinProduct walks the
 * same dictionary, so a matched entry's index is also its board's index in priceBoards. StartSpin
 * builds a CommandQueue that Update advances each frame: the wheels spin in parallel with
 * staggered stops, then WinSequence plays particles and the gift popup, then SpinMode is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using TMPro;
using CommandLibrary;
using Belrino.Extension;

namespace Belrino.Mahjong
{
	//--------------------------------------------------------------------------
	public class PopupSlotMachine : PopupBase
	{
		//----------------------------------------------------------------------
		public enum WS
		{
			/// <summary>
			/// Any is a wheel symbol and also the filler icon on price boards past RequiredAmount;
			/// the Any-3 entry doubles as the consolation prize when nothing else matches.
			/// </summary>
			Any,
			Gold,
			PowerUpBomb,
			PowerUpTime,
			PowerUpShuffle,
			/// <summary>
			/// Only Jackpot entries get the jackpot board prefab in InitItems.
			/// </summary>
			Jackpot
		}
		
		/// <summary>
		/// Key of the Prices table: a symbol and the exact number of wheels that must show it. It
		/// keeps reference equality, and the code here only enumerates the table, never looks up a
		/// key.
		/// </summary>
		public class WinningDefinition
		{
			public WinningDefinition(WS requiredWinningSymbol, int requiredAmount)
			{
				// A zero amount would match every spin that lacks the symbol, since a count of 0
				// equals 0.
				Assert.IsTrue(requiredAmount > 0, "requiredAmount > 0");

				RequiredWinningSymbol = requiredWinningSymbol;
				RequiredAmount 		  = requiredAmount;
			}

			public WS RequiredWinningSymbol { get; private set; }
			public int RequiredAmount 		{ get; private set; }
		}

		//----------------------------------------------------------------------
		private static readonly Dictionary<WinningDefinition, GameConfiguration.Product.Goods> Prices = 
			new Dictionary<WinningDefinition, GameConfiguration.Product.Goods>()
			{
				{ new WinningDefinition(WS.Any, 		3), new GameConfiguration.Product.Goods() { gold            = new GameConfiguration.Product.Goods.Good() { count = 5     } } },

				{ new WinningDefinition(WS.PowerUpBomb, 2), new GameConfiguration.Product.Goods() { powerUpBomb     = new GameConfiguration.Product.Goods.Good() { count = 1     } } },
				{ new WinningDefinition(WS.PowerUpBomb, 3), new GameConfiguration.Product.Goods() { powerUpBomb     = new GameConfiguration.Product.Goods.Good() { count = 5     } } },

				{ new WinningDefinition(WS.Gold, 		1), new GameConfiguration.Product.Goods() { gold            = new GameConfiguration.Product.Goods.Good() { count = 25    } } },

				{ new WinningDefinition(WS.PowerUpTime, 2), new GameConfiguration.Product.Goods() { powerUpTime     = new GameConfiguration.Product.Goods.Good() { count = 1     } } },
				{ new WinningDefinition(WS.PowerUpTime, 3), new GameConfiguration.Product.Goods() { powerUpTime     = new GameConfiguration.Product.Goods.Good() { count = 5     } } },

				{ new WinningDefinition(WS.Gold,		2), new GameConfiguration.Product.Goods() { gold            = new GameConfiguration.Product.Goods.Good() { count = 75    } } },

				{ new WinningDefinition(WS.PowerUpShuffle, 2), new GameConfiguration.Product.Goods() { powerUpShuffle = new GameConfiguration.Product.Goods.Good() { count = 1     } } },
				{ new WinningDefinition(WS.PowerUpShuffle, 3), new GameConfiguration.Product.Goods() { powerUpShuffle = new GameConfiguration.Product.Goods.Good() { count = 5     } } },

				{ new WinningDefinition(WS.Gold,		3), new GameConfiguration.Product.Goods() { gold            = new GameConfiguration.Product.Goods.Good() { count = 150   } } },

				{ new WinningDefinition(WS.Jackpot,		3), new GameConfiguration.Product.Goods() { gold            = new GameConfiguration.Product.Goods.Good() { count = 10000 } } }
			};

	//-- Serialized --------------------------------------------------------
		[SerializeField]
		private GameObject[] hideDuringSpinGOs;
		/// <summary>
		/// EnableCorrectButton keeps exactly one of these two buttons active.
		/// </summary>
		[SerializeField]
		private GameObject tokenSpinButton;
		[SerializeField]
		private GameObject goldSpinButton;

		/// <summary>
		/// Besides being a template, this object's parent is where every cloned board is placed.
		/// </summary>
		[SerializeField]
		private SlotPriceBoard priceBoardPrefab;
		[SerializeField]
		private SlotPriceBoard priceBoardJackpotPrefab;

		/// <summary>
		/// The last wheel is stopped by LastWheelStopRoutine, which waits on wheels[1]; with only
		/// two wheels that is the last wheel itself, whose flag would never be set, so three or
		/// more are needed.
		/// </summary>
		[SerializeField]
		private TileSetWheel[] wheels;

        [SerializeField]
        private ParticleSystem particles;

		[SerializeField]
		private TextMeshProUGUI goldPrice;

		/// <summary>
		/// Wheels draw uniformly over this list's entries, so listing a symbol twice doubles its
		/// odds.
		/// </summary>
		[SerializeField]
		private List<WS> wheelIcons;
		[SerializeField]
		private WSProvider wheelsWSProvider;
		/// <summary>
		/// The boards use their own provider, separate from the wheels'.
		/// </summary>
		[SerializeField]
		private WSProvider priceBoardsWSProvider;

		/// <summary>
		/// Write-only switch: true hides the listed objects during a spin; false shows them again
		/// and re-picks the spin button from the token count.
		/// </summary>
		private bool SpinMode
		{
			set
			{
				Array.ForEach(hideDuringSpinGOs, h => h.SetActive(!value));

				if (!value)
				{
					EnableCorrectButton();
				}
			}
		}

		private float[] speeds;
		/// <summary>
		/// Null until the first spin; each StartSpin replaces it and Update advances it.
		/// </summary>
		private CommandQueue queue;

		private void Update()
		{
			if (queue != null)
			{
				queue.Update(Time.deltaTime);
			}
		}

		private void EnableCorrectButton()
		{
			// For an integer count, the two tests are complementary: 0 tokens shows only the gold
			// button and 2 tokens shows only the token button.
			goldSpinButton.SetActive(UserData.Consumables.SpinTokens < 1);
			tokenSpinButton.SetActive(UserData.Consumables.SpinTokens > 0);
		}

		private void Awake()
		{
			Assert.IsFalse(hideDuringSpinGOs.IsNullOrEmpty(), $"{nameof(hideDuringSpinGOs)}.IsNullOrEmpty()");
			Assert.IsTrue(tokenSpinButton != null, 	  $"{nameof(tokenSpinButton)} != null");
			Assert.IsTrue(goldSpinButton != null, 	  $"{nameof(goldSpinButton)} != null");
			Assert.IsTrue(priceBoardPrefab != null,   $"{nameof(priceBoardPrefab)} != null");
			Assert.IsTrue(priceBoardJackpotPrefab != null, $"{nameof(priceBoardJackpotPrefab)} != null");
			Assert.IsFalse(wheels.IsNullOrEmpty(), 		  $"{nameof(wheels)}.IsNullOrEmpty()");
			Assert.IsTrue(particles != null,			  $"{nameof(particles)} != null");
			Assert.IsTrue(goldPrice != null, 			  $"{nameof(goldPrice)} != null");
			Assert.IsFalse(wheelIcons.IsNullOrEmpty(), 	  $"{nameof(wheelIcons)}.IsNullOrEmpty()");
			Assert.IsTrue(wheelsWSProvider != null, 	  $"{nameof(wheelsWSProvider)} != null");
			Assert.IsTrue(priceBoardsWSProvider != null,  $"{nameof(priceBoardsWSProvider)} != null");

			// Slots get the provider here, before OnEnable's ReDraw draws icons; Unity runs Awake
			// before OnEnable on the same object.
			wheels.Foreach(w => w.Init(wheelsWSProvider));

			// This product is what OnGoldSpin buys, and its id is reported with every gift; the
			// gold label shows its gold price.
			product 			 = DataFramework.Instance.GameConfig.GameConfiguration.GetProductById(DataFramework.Instance.GameConfig.GameConfiguration.goods.spinToken.basePriceProductId);
			goldPrice.text      = product.price.gold.ToString();

			InitItems();
		}

		private GameConfiguration.Product product;
		private SlotPriceBoard[] priceBoards;
		/// <summary>
		/// Creates one board per Prices entry in enumeration order. CreateWinProduct enumerates the
		/// same unchanged dictionary, so its index pi names priceBoards[pi].
		/// </summary>
		private void InitItems()
		{
			var pricesListing   = Prices.ToArray();
			priceBoards = new SlotPriceBoard[pricesListing.Length];
			var count = 0;
			foreach (var winningPriceTuple in pricesListing)
			{		
				var prefab = (winningPriceTuple.Key.RequiredWinningSymbol == WS.Jackpot) ? 
					priceBoardJackpotPrefab : priceBoardPrefab;
				
				var priceBoard = Instantiate(prefab, priceBoardPrefab.transform.parent);
				priceBoard.Init(priceBoardsWSProvider);
				priceBoard.UpdateContent(winningPriceTuple.Key, winningPriceTuple.Value);
				// Clones are activated explicitly, so they show whatever the template's active
				// state is.
				priceBoard.gameObject.SetActive(true);

				priceBoards[count++] = priceBoard;
			}
		}

        /// <summary>
        /// Emits 50 particles at a world-space position, whereas WinSequence places the emitter by
        /// local position.
        /// </summary>
        private void ShowParticles(Vector3 position)
        {
            particles.transform.position = position;
            particles.Emit(50);

        }
		//----------------------------------------------------------------------
		private void OnEnable()
		{
			// Each opening refills every wheel with fresh random symbols from wheelIcons.
			Array.ForEach(wheels, w => w.ReDraw(wheelIcons));

			EnableCorrectButton();

			if (FTUEManager.Instance.IsRunningFTUE<SlotMachineFTUE>())
			{
				// A running tutorial is handed the token button so it can advance on that button.
				FTUEManager.Instance.StepCurrentFTUE<SlotMachineFTUE>(new SlotMachineFTUEData { button = tokenSpinButton.GetComponentInChildren<UnityEngine.UI.Button>()});
			}
		}

		/// <summary>
		/// Stops the last wheel baseTime seconds after wheels[1] is flagged, plus 1.5 s when
		/// wheels[0] and wheels[1] report the same WonIconType; with baseTime 0.4 that is 0.4 s or
		/// 1.9 s. The routine then ends no sooner than 0.4 s after the flag is set.
		/// </summary>
		private IEnumerator<CommandDelegate> LastWheelStopRoutine(float baseTime)
		{
			while (!wheels[1].StopFlag)
			{
				yield return null;
			}

			var extraTime = wheels[0].WonIconType == wheels[1].WonIconType;

			if (extraTime)
			{			
				yield return Commands.WaitForSeconds(baseTime + 1.5f);
			}
			else
			{
				yield return Commands.WaitForSeconds(baseTime);
			}

			wheels[wheels.Length - 1].StopFlag = true;
			yield return Commands.WaitForSeconds(0.4f);
		}

		/// <summary>
		/// Spends a token without checking the count; OnSpin is the caller that checks it.
		/// </summary>
		public void StartSpin()
		{			
            UserData.Consumables.SpinTokens--;
			SpinMode = true;

			// Flags left true from the previous spin would make StartSpin on a wheel stop right
			// after it accelerates.
			wheels.Foreach(w => w.StopFlag = false);

			queue = new CommandQueue();

			AudioController.Instance.PlayAudio(SoundEffectType.SlotsSpinning);

			var list = new List<CommandDelegate>();
			for (int i = 0; i < wheels.Length - 1; i++)
			{
				// Copies the loop variable so each lambda keeps its own wheel index instead of the
				// final value of i.
				var index = i;
				list.Add(Commands.Coroutine(() 		  => wheels[index].StartSpin(index)));
				// Stops are timed from queue start: wheel 0 at 3.4 s and wheel 1 at 3.8 s, each
				// 0.4 s apart.
				list.Add(Commands.Sequence(Commands.WaitForSeconds(3 + (index + 1) * 0.4f), Commands.Do(() => wheels[index].StopFlag = true)));
			}

			list.Add(Commands.Coroutine(() => wheels[wheels.Length - 1].StartSpin(wheels.Length - 1)));
			list.Add(Commands.Coroutine(() => LastWheelStopRoutine(0.4f)));	

			// The steps run in order: all wheels, then the win routine, a 0.2 s pause, and finally
			// leaving spin mode.
			queue.Enqueue(Commands.Parallel(list.ToArray()), Commands.Coroutine(WinSequence), Commands.WaitForSeconds(0.2), Commands.Do(() => SpinMode = false));
			StartCoroutine(queue.WaitTillFinished());
		}

		/// <summary>
		/// Adds up every entry whose symbol appears on exactly RequiredAmount wheels. For example,
		/// Gold, Bomb, Bomb matches Gold-1 (25 gold) and Bomb-2 (1 bomb). winSound is always the
		/// small win sound.
		/// </summary>
		private static GameConfiguration.Product CreateWinProduct(ICollection<WS> wheelSymbols, out int[] priceBoardIndices, 
			out SoundEffectType winSound)
		{
			winSound = SoundEffectType.SlotsWinSmall;

			var priceBoardIndicesList    = new List<int>();
			var pricesList 				 = Prices.ToList();
			for (int pi = 0; pi < pricesList.Count; ++pi)
			{
				var priceCount = wheelSymbols.Count(ws => ws == pricesList[pi].Key.RequiredWinningSymbol);
				// The match must be exact: three bombs match Bomb-3 but not Bomb-2, because 3 is
				// not 2.
				if (priceCount == pricesList[pi].Key.RequiredAmount)
				{
					priceBoardIndicesList.Add(pi);
				}
			}

			// With no match the Any-3 entry is paid. It exists in Prices, so with this table every
			// spin yields at least one index and 5 gold.
			if (priceBoardIndicesList.IsEmpty())
			{
				var mixedMatchIndex = pricesList.FindIndex(p => (p.Key).RequiredWinningSymbol == WS.Any && (p.Key).RequiredAmount == 3);
				if (mixedMatchIndex != -1)
				{
					priceBoardIndicesList.Add(mixedMatchIndex);
				}
			}

			priceBoardIndices = priceBoardIndicesList.ToArray();
			var wonProduct = new GameConfiguration.Product();
			// AddGoods combines the goods of every matched entry into one product.
			priceBoardIndicesList.ForEach(i => wonProduct.AddGoods(pricesList[i].Value));

			return wonProduct;
		}

		/// <summary>
		/// Estimates the average payout in gold over 1000 random spins and logs each value and the
		/// mean. Power-ups are valued at the gold price of their base product.
		/// </summary>
		private void SampleSlotsWinValue()
		{
			var totalWinValue = 0f;
			GameConfiguration.Product winProduct;
			var rand = new System.Random();
			var tries = 1000;
			for (int i = 0; i < tries; ++i)
			{
				// Always draws three symbols from wheelIcons, independent of how many wheels are
				// serialized.
				var wheelSymbols = new []{ wheelIcons.Random(rand), wheelIcons.Random(rand), wheelIcons.Random(rand) };
				int[] indices;
				SoundEffectType tmp;
				winProduct = CreateWinProduct(wheelSymbols, out indices, out tmp);
				var gameConfig  = GameConfig.GameConfiguration;
				var winValue = winProduct.goods.powerUpBomb.count 		 * gameConfig.GetProductById(gameConfig.goods.powerUpBomb.basePriceProductId).price.gold;
				winValue    += winProduct.goods.powerUpShuffle.count * gameConfig.GetProductById(gameConfig.goods.powerUpShuffle.basePriceProductId).price.gold;
				winValue    += winProduct.goods.powerUpTime.count    * gameConfig.GetProductById(gameConfig.goods.powerUpTime.basePriceProductId).price.gold;
				winValue    += winProduct.goods.gold.count;
				totalWinValue += winValue;
				Debug.Log($"Win Value: {winValue}");
			}

			Debug.Log($"Avg. Win Value: {totalWinValue / tries}");
		}

		private IEnumerator<CommandDelegate> WinSequence()
		{
			yield return Commands.WaitForFrames(1);
			var wheelSymbols = wheels.Select(w => w.WonIconType).ToArray();
			int[] priceBoardIndices;
			SoundEffectType winSound;
			var wonProduct = CreateWinProduct(wheelSymbols, out priceBoardIndices, out winSound);
			AudioController.Instance.PlayAudio(winSound);

			var holdRoutine = true;

			// Each burst picks a random matched board; 15 bursts per board, each 0.2/n s long,
			// total about 3 s for any n.
			if (priceBoardIndices.Length > 0)
			{
				var basePos = Vector3.zero;
				for (int i = 0; i < 15*priceBoardIndices.Length; ++i)
				{
					yield return Commands.Sequence(
						Commands.Do(()  => 
							{	
								basePos = priceBoards[priceBoardIndices[UnityEngine.Random.Range(0, priceBoardIndices.Length)]].transform.localPosition;
								particles.transform.localPosition = basePos;
								particles.Emit(55);
							}),
						Commands.WaitForSeconds(0.2f/priceBoardIndices.Length),
						Commands.Do(()  =>
							{
								// The second emission lands within 100 units sideways and 15
								// vertically of the board.
								particles.transform.localPosition = basePos + new Vector3 { x = UnityEngine.Random.Range(-100, 100), y = UnityEngine.Random.Range(-15, 15) };
								particles.Emit(55);
							}));
				}

				yield return Commands.WaitForSeconds(0.5);
			}

			// The popup receives the combined goods; closing it clears holdRoutine.
			PopupManager.ShowPU(PopupType.GiftEffect, data: new GiftEffectData { trackingType = GoodAquiredTracking.SlotMachine, 
				onClose = () => holdRoutine = false, gift = new GiftData { giftType  = GiftType.SlotMachine, 
					goods = wonProduct.goods, productId = product.id }});

			// Holding here keeps the queue from leaving spin mode until the gift popup is closed.
			while (holdRoutine)
			{
				yield return null;
			}
		}

		public void OnSpin()
		{
			// Handles a token spin; with 0 tokens it shows the insufficient-tokens error instead.
			if (UserData.Consumables.SpinTokens >= 1)
			{
				StartSpin();
			}
			else
			{
				PopupManager.ShowErrorPU(ErrorType.InsufficientTokens);
			}
		}

		private static VirtualGoodsHandler VGHandler => DataFramework.Instance.VirtualGoodsHandler;

		public void OnGoldSpin()
		{
			// On success OnSpin re-checks the count, so a spin starts only if the purchase left at
			// least one token.
			var result  = VGHandler.BuyProduct(product, GoodAquiredTracking.Silent, skipLowBalanceCheck: false);
			ProcessResult(result);
		}

		public void OpenShop()
		{
			PopupManager.ShowPU(PopupType.Shop, data: new ShopPopupData { hidePreviousPus = false });
		}

		/// <summary>
		/// Results other than the two listed cases do nothing.
		/// </summary>
		private void ProcessResult(VirtualGoodsHandler.ConsumeVirtualGoodResponseType result)
		{
			switch (result)
            {
                case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.Successful:
                    OnSpin();
                    break;
                case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.InsufficentQuantity:
                    OpenShop();
                    break;
            }
		}		
	}
}
