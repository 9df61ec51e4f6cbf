/*
 * Drives a power-up button from the PowerUpState flags: setting State switches the amount circle,
 * buy frame, lock and unusable icons and shifts the icon. Init derives Locked and UsableInLevel
 * from the player's furthest level and the power-up's introduction level, then Amount reads the
 * stored count and adds or clears Depleted. A cooldown coroutine and the FTUE block add further
 * flags, the block restoring the earlier state when lifted. Subclasses supply the type, products,
 * introduction level and the use action.
 */
using System;
using System.Collections;
using CommandLibrary;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using TMPro;

namespace Belrino.Mahjong
{
	/// <summary>
	/// Abstract base class for every Powerup. Contains logic everyone shares.
	/// </summary>
	public abstract class PowerUpBase : MonoBehaviour
	{
		[SerializeField]
		private GameObject amountCircleGO;
		[SerializeField]
		private TMP_Text amountText;
		[SerializeField]
		private GameObject buyFrameGO;
		[SerializeField]
		private TMP_Text costText;
		[SerializeField]
		private GameObject unusableIcon;
		[SerializeField]
		private GameObject lockIcon;
		[SerializeField]
		private GameObject powerUpIcon;
		[SerializeField]
		private Transform powerUp;
		[SerializeField]
		private int powerUpOffsetIfEmpty;
		[SerializeField]
		private Transform wobbleTrans;

		private Coroutine wobbleCoroutine;

		private PowerUpState state;
		private Vector3 startSize;

		/// <summary>
		/// Saved when the FTUE block starts and restored as a whole when it ends, so flag changes
		/// made in between are replaced.
		/// </summary>
		private PowerUpState beforeFTUE;

		public abstract int ContinueUseCount { get; set; }
		public abstract int BoughtCount { get; set; }

		public abstract SpecialType Type { get; }

		private static UserDataBehaviour UserData
		{ get { return DataFramework.Instance.UserData; } }

		protected static GameConfigBehaviour GameConfig
		{ get { return DataFramework.Instance.GameConfig; } }

		/// <summary>
		/// -1 for unlimited
		/// </summary>
		protected int MaxAmount
		{
			get
			{
				return DataFramework.Instance.GameConfig.GetAmountCapForPowerUp(Type);
			}
		}

		public void StartCooldown(float secs = 1f)
		{
			StartCoroutine(Cooldown(secs));
		}

		private IEnumerator Cooldown(float secs)
		{
			// OnDisable clears this flag too, since StopAllCoroutines would skip the clearing step
			// below.
			State |= PowerUpState.BlockedByCooldown;
			yield return new WaitForSeconds(secs);
			State &= ~PowerUpState.BlockedByCooldown;
		}

		public int Amount
		{
			get
			{
				return DataFramework.Instance.UserData.Consumables.GetPowerUpAmount(Type);
			}
			set
			{
				// The setter stores nothing itself; example: value 3 with cap 5 shows "3/5", while
				// a cap of -1 or 0 shows "3".
				amountText.text = MaxAmount > 0 ? value + "/" + MaxAmount : value.ToString();

				if (value > 0)
				{
					State &= ~PowerUpState.Depleted;
				}
				else
				{
					State |= PowerUpState.Depleted;
				}
			}
		}

		public string LocStringNotPossible { get { return string.Format("powerUp{0}_notPossible", Type); } }
		public string LocStringNotUsed { get { return string.Format("powerUp{0}_notInLevel", Type); } }

		public Sprite Icon { get { return GetComponent<Image>().sprite; } }
		
		public void SetActiveFTUEBlock(bool active)
		{
			if (active)
			{
				beforeFTUE = State;
				// Replaces all other flags, so the button shows only the lock icon and, lacking
				// UsableInLevel, the unusable icon.
				State = PowerUpState.BlockedByFTUE;
			}
			else
			{
				State = beforeFTUE;
			}
		}

		public PowerUpState State
		{
			get
			{
				return state;
			}
			set
			{
				state = value;

				var isDepleted = state.HasFlag(PowerUpState.Depleted);
				var isLocked = state.HasFlag(PowerUpState.Locked) || state.HasFlag(PowerUpState.BlockedByFTUE);
				var isUsable = state.HasFlag(PowerUpState.UsableInLevel);

				if (unusableIcon != null) unusableIcon.SetActive(!isUsable);
				// The amount circle needs usable, unlocked and not depleted; the buy frame needs
				// only unlocked and depleted.
				amountCircleGO.SetActive(isUsable && !isLocked && !isDepleted);
				buyFrameGO.SetActive(!isLocked && isDepleted);
				lockIcon.SetActive(isLocked);
				powerUpIcon.SetActive(!isLocked);

				UpdateIconPos();
			}
		}

		private void UpdateIconPos()
		{
			// The icon is centred while the buy frame shows and moved by powerUpOffsetIfEmpty
			// otherwise.
			powerUp.SetLocalX(buyFrameGO.activeSelf ? 0 : powerUpOffsetIfEmpty);
		}

		protected static AudioController AudioController { get { return AudioController.Instance; } }

		protected virtual void Awake()
		{
			Assert.IsTrue(amountCircleGO != null, "amountCircleGO != null");
			Assert.IsTrue(amountText != null, "amountText != null");
			Assert.IsTrue(buyFrameGO != null, "buyFrameGO != null");
			Assert.IsTrue(costText != null, "costText != null");
			Assert.IsTrue(lockIcon != null, "lockIcon != null");
			Assert.IsTrue(powerUpIcon != null, "powerUpIcon != null");

			// Scale restored by StopWobble and OnDisable.
			startSize = transform.localScale;
		}

		public void EnableFTUEMode()
		{
			var tempState = state;
			tempState |= PowerUpState.UsableInLevel;
			tempState &= ~PowerUpState.Locked;

			State = tempState;

			// Hides the buy frame even when depleted, overriding what the State setter just
			// showed.
			buyFrameGO.SetActive(false);

			UpdateIconPos();
		}

		public bool IsProgressOverLevel()
		{
			var progressLevel = GameConfig.Worlds.GetAbsoluteLevelIndex(UserData.Progress.Max);
			var powerUpIntroLevel = GetIntroductionLevel();
			// True once progress reaches the introduction level: with intro 10, absolute index 10
			// or higher.
			return progressLevel > powerUpIntroLevel - 1;
		}

		public virtual void InitContinueMode()
		{
			State = PowerUpState.UsableInLevel;
			Amount = UserData.Consumables.GetPowerUpAmount(Type);
		}

		public void UpdatePrice()
		{
			costText.text = GetProduct().price.gold.ToString();
		}

		public abstract int GetIntroductionLevel();

		public virtual void Init(LevelData level)
		{
			var index = DataFramework.Instance.GameConfig.Worlds.GetAbsoluteLevelIndex(UserData.Progress.Max);
			var intro = GetIntroductionLevel() - 1;
			var ftueState = index < intro;

			var tempState = PowerUpState.None;

			// Taken together the power-up counts as introduced from absolute index intro - 1 on,
			// or once its FTUE was played; with intro 10 that is index 9.
			var introductionOccured = IsProgressOverLevel() || UserData.Progress.HasPlayedPowerUpFTUE(Type) || !ftueState;
			// Only an introduced power-up can be usable; the base IsUsedInLevel always allows it.
			var usedInLevel = introductionOccured && IsUsedInLevel(level);

			if (!introductionOccured)
			{
				tempState |= PowerUpState.Locked;
			}

			if (usedInLevel)
			{
				tempState |= PowerUpState.UsableInLevel;
			}

			State = tempState;
			// Set after State so Depleted is added on top of the flags just assigned.
			Amount = UserData.Consumables.GetPowerUpAmount(Type);

			UpdateIconPos();
		}

		protected virtual bool IsUsedInLevel(LevelData level)
		{
			return true;
		}

		public void HideAmount()
		{
			amountCircleGO.SetActive(false);
		}

		public void StopWobble()
		{
			if (wobbleCoroutine != null)
			{
				StopCoroutine(wobbleCoroutine);
				// Scale is restored only if a wobble is still running.
				transform.localScale = startSize;
			}
		}

		public void Wobble(int repeat = 3)
		{
			StopWobble();
			var trans = wobbleTrans != null ? wobbleTrans : transform;

			// Locked power-ups never wobble; the FTUE block flag is not checked here.
			if (!state.HasFlag(PowerUpState.Locked))
			{
				CommandQueue queue = new CommandQueue();
				// Each repeat waits 1.5 s, then pulses twice, each pulse 0.2 s.
				queue.Enqueue(Commands.Repeat(repeat,
				  Commands.WaitForSeconds(1.5),
					Commands.ScaleTo(trans, 1.1f, 0.1f, Ease.InOutSin()),
					Commands.ScaleTo(trans, 1.0f, 0.1f, Ease.InOutSin()),
					Commands.ScaleTo(trans, 1.1f, 0.1f, Ease.InOutSin()),
					Commands.ScaleTo(trans, 1.0f, 0.1f, Ease.InOutSin())
				));
				// Clears the handle when done, so a later StopWobble leaves the scale alone.
				queue.Enqueue(Commands.Do(() => wobbleCoroutine = null));
				wobbleCoroutine = StartCoroutine(queue.WaitTillFinished(true));
			}
		}

		public abstract GameConfiguration.Product GetProduct();

		public abstract void UsePowerUp();

		protected abstract GameConfiguration.Product GetProduct(string productId);

		private void OnDisable()
		{
			StopAllCoroutines();
			// Running coroutines are stopped, so the cooldown flag and wobble scale are reset by
			// hand.
			State &= ~PowerUpState.BlockedByCooldown;
			transform.localScale = startSize;
		}

		public abstract void Reset();
	}
}
