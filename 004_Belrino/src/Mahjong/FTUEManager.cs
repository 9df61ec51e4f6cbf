/*
 * Lazily created singleton that runs at most one tutorial at a time. StartFTUE attaches a new
 * FTUEBase component under the manager and blocks popup commands. StepCurrentFTUE forwards game
 * events to it only when its type matches and CheckStepData accepts them, and EndFTUE destroys it
 * and lifts every block. In between, the manager decides tile clicks and power-up blocking from
 * the running tutorial, and answers level and played-state questions from the serialized FTUEData
 * and the user's progress.
 */
using System;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace Belrino.Mahjong
{
	public class FTUEManager : MonoBehaviour
	{
		[SerializeField]
		FTUEArrow arrowPrefab;

		public FTUEArrow ArrowPrefab { get { return arrowPrefab; } }

		[SerializeField]
		FTUEPU puPrefab;

		public FTUEPU PuPrefab { get { return puPrefab; } }

		[SerializeField]
		Text gameBlocker;

		public Text GameBlocker { get { return gameBlocker; } }

		public SpriteRenderer FtueRenderHighlightPrefab { get { return ftueRenderHighlightPrefab; } }

		[SerializeField]
		RenderTextureEffect renderTextureEffect;

		[SerializeField]
		SpriteRenderer ftueRenderHighlightPrefab;

		[SerializeField]
		GameObject allBlocker;

		[SerializeField]
		FTUEData data;

		[SerializeField]
		GameObject maskGO;

		[SerializeField]
		Canvas canvas;

		FTUEBase current;

		/// <summary>
		/// Reads and writes the active state of the allBlocker object directly, with no cached
		/// copy.
		/// </summary>
		public bool BlockEverything { get { return allBlocker.activeSelf; } set { allBlocker.SetActive(value); } }

		bool blockWithMask;

		public bool BlockWithMask
		{
			get { return blockWithMask; }
			// Keeps the blocker text, the render texture effect and the mask object switched
			// together. Awake and EndFTUE set it to false.
			set
			{
				blockWithMask = value;
				gameBlocker.enabled = blockWithMask;
				renderTextureEffect.SetActive(blockWithMask);
				maskGO.SetActive(blockWithMask);
			}
		}

		void Awake()
		{
			Assert.IsTrue(gameBlocker != null, "gameBlocker != null");
			Assert.IsTrue(allBlocker != null, "allBlocker != null");
			Assert.IsTrue(puPrefab != null, "puPrefab != null");
			Assert.IsTrue(arrowPrefab != null, "arrowPrefab != null");
			Assert.IsTrue(data != null, "data != null");
			Assert.IsTrue(renderTextureEffect != null, "renderTextureEffect != null");
			Assert.IsTrue(maskGO != null, "maskGO != null");
			Assert.IsTrue(canvas != null, "canvas != null");
			Assert.IsTrue(ftueRenderHighlightPrefab != null, "ftueRenderHighlightPrefab != null");

			BlockWithMask = false;
		}

		public WorldLevelIndex PowerUpFTUEIndex => data.PowerUpFTUEIndex;
		public WorldLevelIndex PowerUpTimeFTUEIndex => data.PowerUpTimeFTUEIndex;
		public WorldLevelIndex ProfileFTUEIndex => data.ProfileFTUEIndex;

		static FTUEManager instance;
		public static FTUEManager Instance
		{
			get
			{
				if (instance == null)
				{
					// Built from the "FTUEManager" prefab in Resources on first access and kept
					// across scene loads. IsNull lets callers check for the manager without
					// triggering this creation.
					var prefab = Resources.Load("FTUEManager") as GameObject;
					instance = Instantiate(prefab).GetComponent<FTUEManager>();
					DontDestroyOnLoad(instance);
					instance.gameObject.name = "FTUEManager";
				}
				return instance;
			}
		}

		public bool AllowTileClick(TilePosition pos)
		{
			// Any tile is allowed when no tutorial runs or the tutorial has no CurrentPos;
			// otherwise only that exact position is allowed.
			return current == null || !current.CurrentPos.HasValue || pos == current.CurrentPos.Value;
		}

		public static bool IsNull => instance == null;

		public bool IsOverFTUELevel<T>() where T : FTUEBase
		{
			return data.IsOverFTUELevel<T>(DataFramework.Instance.UserData.Progress.Max);
		}

		/// <summary>
		/// A level-bound tutorial is offered on its level until it has been played.
		/// </summary>
		public bool HasLevelBoundFTUE<T>(WorldLevelIndex index) where T : FTUEBase
		{
			return data.HasFTUE<T>(index) && !HasPlayedFTUE<T>();
		}

		public bool HasPlayedFTUE<T>() where T : FTUEBase
		{
			// Played tutorials are stored by class name, so renaming an FTUE class makes earlier
			// plays go unrecognized.
			return DataFramework.Instance.UserData.Progress.PlayedFTUEs
				.Contains(typeof(T).Name);
		}

		System.Action unblockAction;

		public void StartFTUE<T>(FTUEBaseData ftueData) where T : FTUEBase
		{
			Assert.IsTrue(current == null, "current == null");
			// Clears any leftover unblock action, so only one registered during this tutorial can
			// run at its end.
			unblockAction = null;
			PopupManager.Instance.AddCommandBlocker(true, UiBlocker.Ftue);
			current = new GameObject().AddComponent<T>();
			current.transform.SetParent(transform, false);
			current.Init(ftueData);
		}

		public void HandlePowerupBlocking(Action blockAction, Action unblockAction)
		{
			if (current != null && current.BlocksPowerUps)
			{
				blockAction();
				// Only the last registered unblock action is kept. EndFTUE runs it once and then
				// clears it.
				this.unblockAction = unblockAction;
			}
		}

		public WorldLevelIndex GetLevelIndex<T>() where T : FTUEBase
		{
			return data.GetLevelIndex<T>();
		}

		public bool IsRunningFTUE<T>() where T : FTUEBase
		{
			return (current as T) != null;
		}

		public WorldLevelIndex GetBoostFtueIndex(BoostTypes type)
		{
			return data.GetBoostFTUEIndex(type);
		}

		public string GetCurrentFTUEName()
		{
			if (current == null)
			{
				return "None";
			}
			return current.GetType().Name;
		}

		public void Spawn()
		{
		}

		public bool StepCurrentFTUE<T>(FTUEBaseData data) where T : FTUEBase
		{
			// The type check comes first, so events meant for a different tutorial type are
			// dropped without calling CheckStepData. The method returns true only when a step
			// actually ran.
			if (current as T != null)
			{
				if (current.CheckStepData(data))
				{
					current.Step(data);
					return true;
				}
			}
			return false;
		}

		public void EndFTUE()
		{
			if (current != null)
			{
				current.DestroyFTUE();
				current = null;
				if (unblockAction != null)
				{
					unblockAction();
					unblockAction = null;
				}
			}
			// Runs even when no tutorial is active, so calling EndFTUE twice still leaves all
			// blocks off.
			PopupManager.Instance.AddCommandBlocker(false, UiBlocker.Ftue);
			BlockWithMask = false;
			BlockEverything = false;
		}

		public void SetHidden(bool hidden)
		{
			canvas.enabled = !hidden;
		}
	}
}
