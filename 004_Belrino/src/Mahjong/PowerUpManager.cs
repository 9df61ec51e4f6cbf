/*
 * Coordinates the in-level power-up buttons. Awake indexes the serialized power-ups by
 * SpecialType, so each type may appear only once and every type that is looked up must be present.
 * A press is filtered by input blocking and state flags, then shows a message, buys, or triggers
 * the power-up. Triggering spends one owned unit, or else buys through the virtual goods handler;
 * a successful buy calls TriggerPowerUp again, and insufficient funds open the shop with time
 * frozen. InitPowerUps prepares each power-up for a level and may start a tutorial, and amount
 * changes are pushed into each power-up's Amount.
 */
using UnityEngine;
using UnityEngine.Assertions;
using System.Collections.Generic;
using Belrino.Extension;
using AnalyticsData = Belrino.Mahjong.AnalyticsDataDispatching.AnalyticsPowerUpData;
using AnalyticsMode = Belrino.Mahjong.AnalyticsDataDispatching.AnalyticsFireMode;
using System.Linq;

namespace Belrino.Mahjong
{
	public class PowerUpManager : MonoBehaviour
	{
		protected static AnalyticsDataDispatching.AnalyticsDataDispatcher Analytics { get { return DataFramework.Instance.AnalyticsDataDispatcher; } }

		/// <summary>
		/// Localization key whose text is formatted with the power-up's introduction level as
		/// argument 0.
		/// </summary>
		private static readonly string LocStringAvailable = "powerUp_available";

		private static PopupManager popupManager { get { return PopupManager.Instance; } }
		private static VirtualGoodsHandler VGHandler { get { return DataFramework.Instance.VirtualGoodsHandler; } }
		private static UserDataBehaviour UserData { get { return DataFramework.Instance.UserData; } }

		public event PowerUpEventHandler PowerUpUsed;

		/// <summary>
		/// Indexing throws KeyNotFoundException if the type was not serialized, and "as" yields
		/// null if the stored entry is not that subclass.
		/// </summary>
		public PowerUpBomb Bomb { get { return powerUpDict[SpecialType.Bomb] as PowerUpBomb; } }
		public PowerUpHint Hint { get { return powerUpDict[SpecialType.Hint] as PowerUpHint; } }

		[SerializeField] private GameController gameController;
		[SerializeField] private GameUIManager gameUI;

		[SerializeField] private PowerUpBase[] powerUps;

		[SerializeField] private ParticleSystem particles;

		/// <summary>
		/// Stops message popups from stacking. The popup's afterClose and InitPowerUps clear it.
		/// </summary>
		private bool infoPuOpen;
		private Dictionary<SpecialType, PowerUpBase> powerUpDict;

		/// <summary>
		/// Zeroes each power-up's ContinueUseCount before calling its own Reset.
		/// </summary>
		public void Reset()
		{
			foreach (var powerUp in powerUps)
			{
				powerUp.ContinueUseCount = 0;
                powerUp.Reset();
			}
		}

		public void HighlightPowerup(SpecialType type)
		{
			this.powerUpDict[type].Wobble(3);
		}

		public void StopHighlightPowerup(SpecialType type)
		{
			this.powerUpDict[type].StopWobble();
		}


		private void ShowLockedMessage(PowerUpBase powerUp)
		{
			var message = string.Format(I2.Loc.ScriptLocalization.Get(LocStringAvailable), powerUp.GetIntroductionLevel());
			ShowMessagePu(message);
		}

		private void ShowNotAvailableInLevelMessage(PowerUpBase powerUp)
		{
			string message = I2.Loc.ScriptLocalization.Get(powerUp.LocStringNotUsed);
			ShowMessagePu(message);
		}

		private void TriggerPowerUp(PowerUpBase powerUp)
		{
			var specialType = powerUp.Type;

			// On success the order is analytics, the PowerUpUsed event, use, a one-second
			// cooldown, particles, and finally the controller notification.
			if (TryConsumePowerUp(specialType))
			{
				Analytics.FirePowerUpUsed(new AnalyticsData() { PowerUpType = specialType.ToString(), UsedAsContinue = false }, AnalyticsMode.Instant);

				if (PowerUpUsed != null)
					PowerUpUsed.Invoke(new PowerUpEventArgs() { PowerUpType = specialType });

				powerUpDict[specialType].UsePowerUp();
				powerUpDict[specialType].StartCooldown(1f);
				// Parents the shared particle system under the used button at its origin, emits
				// 100 particles there, then reparents it under this manager.
				particles.transform.SetParent(powerUpDict[specialType].transform, false);
				particles.transform.localPosition = Vector3.zero;
				particles.Emit(100);
				particles.transform.SetParent(transform, false);

                gameController.OnSpecialButtonClicked((int)specialType);
			}
			else
			{
				this.BuyAndUsePowerUp(powerUp);
			}
		}

        public void OnPause()
        {
            gameController.Pause();
            PopupManager.Instance.ShowPU(PopupType.Pause, OpenFlags.None, new PausePUData()
            {
                gameController = this.gameController,
            });
        }

		private void ShowMessagePu(string message)
		{
			// Does nothing when a message popup is already open or the text is null or empty.
			if(!infoPuOpen && !string.IsNullOrEmpty(message))
			{
				infoPuOpen = true;
				popupManager.ShowPU(PopupType.Message, OpenFlags.KeepLevelUI, new MessageData()
					{
						messageType = PopupMessageType.Notice,
						uniqueMessage = message,
						afterClose = () => infoPuOpen = false,
					});
			}
		}

		public void UpdatePrices()
		{
			foreach (PowerUpBase powerUp in this.powerUps)
			{
				powerUp.UpdatePrice();
			}
		}

		private void BuyAndUsePowerUp(PowerUpBase powerUp) 
		{
			VirtualGoodsHandler.ConsumeVirtualGoodResponseType result = VGHandler.BuyProduct(powerUp.GetProduct(), GoodAquiredTracking.Silent, false);
			ProcessResult(powerUp, result);
		}

		private void ProcessResult(PowerUpBase powerUp, VirtualGoodsHandler.ConsumeVirtualGoodResponseType result)
		{
			// Any other response type does nothing.
			switch (result)
			{
				case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.Successful:
				// Counts the purchase, then triggers again so the bought power-up is used.
				powerUp.BoughtCount++;
				TriggerPowerUp(powerUp);
				break;

				case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.InsufficentQuantity:
                // Game time stays frozen while the shop is open, and the shop's permanentOnClose
                // unfreezes it.
                gameController.FreezeTime();
                popupManager.ShowPU(PopupType.Shop, OpenFlags.KeepLevelUI, new ShopPopupData()
                {
                    permanentOnClose = () => gameController.UnfreezeTime()
                });
				break;
			}
		}

		public void OnPowerUpButtonPressed(PowerUpBase powerUp)
		{
			if(gameController.BlockInput)
				return;

			var specialType = powerUp.Type;
			var currentPowerUp = this.powerUpDict[specialType];

			// Tutorial and cooldown blocks ignore the press without any message.
			if (currentPowerUp.State.HasFlag(PowerUpState.BlockedByFTUE) 
				|| currentPowerUp.State.HasFlag(PowerUpState.BlockedByCooldown))
				return;

			// Checks run in precedence order, so a power-up that is both Locked and Depleted shows
			// the locked message rather than buying.
			if (currentPowerUp.State.HasFlag(PowerUpState.Locked))
			{
				this.ShowLockedMessage(powerUp);
			}
			else if (!currentPowerUp.State.HasFlag(PowerUpState.UsableInLevel))
			{
				this.ShowNotAvailableInLevelMessage(powerUp);
			}
			else if (currentPowerUp.State.HasFlag(PowerUpState.Depleted))
			{
				// Depleted power-ups go straight to buying and skip the owned-amount check.
				this.BuyAndUsePowerUp(powerUp);
			}
			else
			{
				this.TriggerPowerUp(powerUp);
			}
		}

		public bool IsProgressOverFTUELevel(SpecialType type)
		{
			return this.powerUpDict[type].IsProgressOverLevel();
		}

		/// <summary>
		/// Returns true and removes exactly one unit only when the stored amount is positive. Zero
		/// or a negative amount returns false and changes nothing.
		/// </summary>
		private bool TryConsumePowerUp(SpecialType type)
		{
			bool enoughPowerUps = false;

			var powerUpAmount = UserData.Consumables.GetPowerUpAmount(type);
			if (powerUpAmount > 0)
			{
				enoughPowerUps = true;
				UserData.Consumables.ReducePowerUpAmount(type, 1);
			}

			return enoughPowerUps;
		}

		#region Unity Methods
		private void Awake()
		{
			Assert.IsTrue(gameController != null, "gameController != null");
			Assert.IsTrue(gameUI != null, "gameUI != null");
			Assert.IsTrue(powerUps != null, "powerUps != null");
			Assert.IsTrue(particles != null, "particles != null");

			// Builds the dictionary that the button handlers and the Bomb and Hint properties rely
			// on.
			FillPowerUpDict();
		}

		private void Start()
		{
			// Paired with the unsubscribe in OnDestroy.
			UserData.Consumables.PowerUpChanged += this.OnPowerUpAmountChanged;
		}

		private void FillPowerUpDict()
		{
			powerUpDict = new Dictionary<SpecialType, PowerUpBase>();
			foreach(var powerUp in powerUps)
			{
				// Dictionary.Add throws ArgumentException if two serialized power-ups share a
				// type.
				powerUpDict.Add(powerUp.Type, powerUp);
			}
		}

		public void SetBlockForFTUE(bool active)
		{ 
			this.powerUpDict.Values.Foreach(p => p.SetActiveFTUEBlock(active));
		}

		public void EnableFTUEMode(SpecialType type)
		{
            this.powerUpDict[type].EnableFTUEMode();
		}

		public void InitPowerUps(LevelData level)
		{
			infoPuOpen = false;
			foreach (var powerUp in powerUps)
			{
				powerUp.Init(level);
			}

			// Example: if Progress.Max maps to absolute index 4, level number 5 passes (4 <= 4)
			// and may start a tutorial, while level 4 does not (4 <= 3 is false).
			if (DataFramework.Instance.GameConfig.Worlds.GetAbsoluteLevelIndex(UserData.Progress.Max) <= level.AbsoluteLevelNumber - 1)
			{
				this.StartFTUE(level.WorldLevelIndex);
			}
		}

		private void StartFTUE(WorldLevelIndex index)
		{
			// Runs if any of the Bomb, Hint or Shuffle tutorials is unplayed and the level has a
			// PowerUpsFTUE; all three buttons then enter tutorial mode together.
			if ((!UserData.Progress.HasPlayedPowerUpFTUE(SpecialType.Bomb) ||
				!UserData.Progress.HasPlayedPowerUpFTUE(SpecialType.Hint) ||
				!UserData.Progress.HasPlayedPowerUpFTUE(SpecialType.Shuffle))
				&& FTUEManager.Instance.HasLevelBoundFTUE<PowerUpsFTUE>(index))
			{
				this.EnableFTUEMode(SpecialType.Bomb);
				this.EnableFTUEMode(SpecialType.Hint);
				this.EnableFTUEMode(SpecialType.Shuffle);

				PowerUpsFTUEData puData = new PowerUpsFTUEData()
				{
					bombButton = this.powerUpDict[SpecialType.Bomb].GetComponentInChildren<UnityEngine.UI.Button>(),
					hintButton = this.powerUpDict[SpecialType.Hint].GetComponentInChildren<UnityEngine.UI.Button>(),
					shuffleButton = this.powerUpDict[SpecialType.Shuffle].GetComponentInChildren<UnityEngine.UI.Button>()
				};

				FTUEManager.Instance.StartFTUE<PowerUpsFTUE>(puData);
			}
			else if (!UserData.Progress.HasPlayedPowerUpFTUE(SpecialType.Time)
				&& FTUEManager.Instance.HasLevelBoundFTUE<PowerUpTimeFTUE>(index))
			{
				this.EnableFTUEMode(SpecialType.Time);

				PowerUpTimeFTUEData puData = new PowerUpTimeFTUEData()
				{
					timeButton = this.powerUpDict[SpecialType.Time].GetComponentInChildren<UnityEngine.UI.Button>()
				};
				FTUEManager.Instance.StartFTUE<PowerUpTimeFTUE>(puData);
			}
		}

		private void OnPowerUpAmountChanged(Setting setting)
		{
			foreach(PowerUpBase powerUp in this.powerUps)
			{
				// Refreshes every power-up's amount whichever setting changed; the setting
				// argument is unused.
				powerUp.Amount = UserData.Consumables.GetPowerUpAmount(powerUp.Type);
			}
		}

		private void OnDestroy()
		{
			if (!DataFramework.IsNull)
			{
				UserData.Consumables.PowerUpChanged -= this.OnPowerUpAmountChanged;
			}
		}
		#endregion
	}
}
