/*
 * Drives the in-game HUD: it forwards score, star, combo, goal, timer and spin-counter updates to
 * the child views, and runs slide transitions and a ray flash through CommandQueue coroutines
 * started on this component. ResetGameUI zeroes the score, resets the combo and deactivates every
 * goal, so goals have to be reactivated with SetActiveGoal after it. The ray coroutine handle is
 * shared by ShowRayEffect and OnDisable, and SettingsShown is written only by InterfaceShow and
 * InterfaceHideAll. Awake checks the serialized references; Start adjusts the panel positions one
 * frame later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using CommandLibrary;
using Debug = UnityEngine.Debug;

namespace Belrino.Mahjong
{
	public class GameUIManager : MonoBehaviour
	{
		[SerializeField] private float baseWidthBG =0f;
		[SerializeField] private float baseWidthGoal =0f;
		[SerializeField] private float baseAdditionalGoalWidth =0f;
		[SerializeField] private float timeGoalWidth =0f;
		[SerializeField] private float additionalTilegoalWidth =0f;

		[SerializeField] private InterfaceTransition uiTransition =null;

		[SerializeField] private Transform uiBase =null;
		[SerializeField] private RectTransform upperUI =null;
		[SerializeField] private RectTransform lowerUI =null;
		[SerializeField] private ScoreBehaviour score =null;
		[SerializeField] private ComboCounterView comboCounter =null;
		[SerializeField] private GoalUI goalUI =null;
		[SerializeField] private GameObject gameUIClickable =null;
		[SerializeField] private TimedLevelEffect timedEffect =null;

		[SerializeField] private GameUiSpinCurrency spinCurrency =null;

		[SerializeField] private CanvasGroup rays =null;

		/// <summary>
		/// Handle of the running ray sequence, or null when none runs; the sequence's last step and
		/// OnDisable both set it back to null.
		/// </summary>
		private Coroutine rayRoutine;

		private static UIContextManager UIContext
		{
			get { return DataFramework.Instance.UiContextManager; }
		}

		private static GameConfigBehaviour GameConfig
		{
			get { return DataFramework.Instance.GameConfig; }
		}

		private static UserDataBehaviour UserData
		{
			get { return DataFramework.Instance.UserData; }
		}

		private static PopupManager popupManager { get { return PopupManager.Instance; } }

		/// <summary>
		/// Set to true by InterfaceShow and to false by InterfaceHideAll; nothing else in this
		/// class writes it.
		/// </summary>
		public bool SettingsShown { get; private set; }

		/// <summary>
		/// Read from the spin counter's transform on every access, so it follows the counter if it
		/// moves.
		/// </summary>
		public Vector3 SpinCoinTargetPos { get { return spinCurrency.transform.position; } }


		/// <summary>
		/// Drops sprite references from the combo and goal views and from every Image under uiBase;
		/// the true argument includes inactive children too.
		/// </summary>
		public void ClearAssets()
		{
			this.comboCounter.ClearAssets();
			this.goalUI.ClearAssets();
			uiBase.GetComponentsInChildren<Image>( true ).ToList().ForEach( i => i.sprite = null );
		}

		/// <summary>
		/// Stars are reset from the level's thresholds before the same thresholds are stored on the
		/// score view; the score then starts at zero and every goal is switched off.
		/// </summary>
		public void ResetGameUI( LevelData levelData )
		{
			this.score.ResetStars( levelData.StarScores );
			this.score.StarScores = levelData.StarScores;
			this.score.Score = 0;
			this.comboCounter.ResetComboCounter();

			ResetGoals();
		}

		public void SetActive( bool activate )
		{
			this.gameUIClickable.SetActive( activate );
			gameObject.SetActive( activate );
		}

		public void UpdateGoalValue( GoalDefinitions type, string value )
		{
			this.goalUI.UpdateGoalValue( type, value );
		}

		public void UpdateGoalValue( GoalDefinitions type, int value )
		{
			this.goalUI.UpdateGoalValue( type, value );
		}

		public void UpdateTime( TimeSpan span )
		{
			this.goalUI.UpdateTime( span );
		}

		/// <summary>
		/// Only a Timed goal being switched on spawns an effect, bound to the goal view's timer and
		/// parented under the clickable layer with worldPositionStays false so it keeps its
		/// prefab-local layout; each such call creates a new instance.
		/// </summary>
		public void SetActiveGoal( GoalDefinitions type, bool active )
		{
			this.goalUI.SetActiveGoal( type, active );

			if ( type == GoalDefinitions.Timed && active )
			{
				var effect = Instantiate( this.timedEffect );
				effect.Timer = this.goalUI.TimeGoal;
				effect.transform.SetParent( this.gameUIClickable.transform, false );
			}
		}

		public void IncreaseScore( int amount )
		{
			this.score.Score += (uint)amount;
		}

		public void PauseComboCounterFalldown( bool pause )
		{
			this.comboCounter.PauseFallDown = pause;
		}

		public void UpdateComboCounter( ComboCounterResult result )
		{
			this.comboCounter.UpdateComboCounter( result );
		}

		public void ResetComboCounter( )
		{
			this.comboCounter.ResetComboCounter();
		}

		/// <summary>
		/// Enumerates every GoalDefinitions value at runtime, so goals added to the enum are also
		/// hidden without changing this method.
		/// </summary>
		private void ResetGoals()
		{
			List<GoalDefinitions> types =
				Enum.GetValues( typeof(GoalDefinitions) ).Cast<GoalDefinitions>().ToList();

			types.ForEach( g => this.goalUI.SetActiveGoal( g, false ) );
		}

		/// <summary>
		/// Only the upper panel slides out; IsTransitedIn is set to false right away, before the
		/// started coroutine has finished the animation.
		/// </summary>
		public void InterfaceHideGameUI()
		{
			var queue = new CommandQueue();
			queue.Enqueue( this.uiTransition.TransiteOut( this.upperUI ) );
			StartCoroutine( queue.WaitTillFinished() );
			this.uiTransition.IsTransitedIn = false;
		}

		/// <summary>
		/// Lower panel counterpart of the hide above; unlike InterfaceHideGameUI it leaves
		/// IsTransitedIn untouched.
		/// </summary>
		public void InterfaceHidePowerUpUI()
		{
			var queue = new CommandQueue();
			queue.Enqueue( this.uiTransition.TransiteOut( this.lowerUI ) );
			StartCoroutine( queue.WaitTillFinished() );
		}

		public void InterfaceShowPowerUpUI()
		{
			var queue = new CommandQueue();
			queue.Enqueue( this.uiTransition.TransiteIn( this.lowerUI ) );
			StartCoroutine( queue.WaitTillFinished() );
		}

		/// <summary>
		/// Runs as a coroutine and waits one frame before reading ScaleFactor. With a factor of
		/// 0.9, dif is 0.1, so the upper panel moves 22 units down and the lower panel 22 units up;
		/// at 1 or above nothing moves. The shift is fixed and does not grow with dif.
		/// </summary>
		private System.Collections.IEnumerator Start()
		{
			float offset = 22f;

			yield return null;
			var dif = 1 - CanvasScalerInitializer.ScaleFactor;

			if ( dif > 0 )
			{
				upperUI.anchoredPosition = new Vector2( upperUI.anchoredPosition.x,
																								upperUI.anchoredPosition.y - offset );
				lowerUI.anchoredPosition = new Vector2( lowerUI.anchoredPosition.x,
																								lowerUI.anchoredPosition.y + offset );
			}
		}

		public void TriggerSpinCurrencyAnimation( string amount )
		{
			this.spinCurrency.UpdateAmountText( amount );
		}

		/// <summary>
		/// Showing the counter also resets its text to x0; hiding it leaves the text as it was.
		/// </summary>
		public void SetActiveButterflyCounter( bool active )
		{
			this.spinCurrency.gameObject.SetActive ( active );
			if ( active )
			{
				TriggerSpinCurrencyAnimation("x0");
			}
		}

		public void InterfaceShow()
		{
			SettingsShown = true;
			this.uiTransition.TransitionAllIn();
		}

		/// <summary>
		/// A running sequence is stopped first, so two sequences never animate the same alpha. The
		/// new one activates the rays, fades to 0.85 over 0.1 s, holds for 1 s, fades out over 0.7
		/// s, then hides the object and clears the handle, about 1.8 s in all.
		/// </summary>
		public void ShowRayEffect()
		{
			if ( this.rayRoutine != null )
			{
				StopCoroutine( this.rayRoutine );
			}

			var queue = new CommandQueue();
			queue.Enqueue( Commands.Do( () => this.rays.gameObject.SetActive( true ) ) );
			queue.Enqueue( Commands.AlphaTo( this.rays, 0.85f, 0.1f, Ease.InSin() ) );
			queue.Enqueue( Commands.WaitForSeconds( 1 ) );
			queue.Enqueue( Commands.AlphaTo( this.rays, 0f, 0.7f, Ease.OutSin() ) );
			queue.Enqueue( Commands.Do( () =>
			{
				this.rays.gameObject.SetActive( false );
				this.rayRoutine = null;
			} ) );
			this.rayRoutine = StartCoroutine( queue.WaitTillFinished() );
		}

		public void InterfaceHideAll( bool immediately = false )
		{
			SettingsShown = false;
			uiTransition.TransitionAllOut( immediately );
		}

		/// <summary>
		/// An interrupted sequence never reaches its final step, so this repeats that cleanup:
		/// alpha 0, object hidden, handle cleared. The next ShowRayEffect then starts from a hidden
		/// state.
		/// </summary>
		private void OnDisable()
		{
			if ( this.rayRoutine != null )
			{
				this.rays.alpha = 0;
				StopCoroutine( this.rayRoutine );
				this.rayRoutine = null;
				this.rays.gameObject.SetActive( false );
			}
		}

		/// <summary>
		/// Unity's Assert only fires in builds with assertions enabled; in other builds a missing
		/// reference surfaces later as a null access.
		/// </summary>
		private void Awake()
		{
			Assert.IsTrue( uiBase != null, "uiBase != null" );
			Assert.IsTrue( upperUI != null, "upperUI != null" );
			Assert.IsTrue( lowerUI != null, "lowerUI != null" );
			Assert.IsTrue( this.rays != null, "rays != null" );
			Assert.IsTrue( this.uiTransition != null, "uiTransition != null" );
			Assert.IsTrue( this.score != null, "score != null" );
			Assert.IsTrue( this.comboCounter != null, "comboCounter != null" );
			Assert.IsTrue( this.goalUI != null, "goalUi != null" );
			Assert.IsTrue( this.gameUIClickable != null, "gameUIClickable != null" );
			Assert.IsTrue( this.timedEffect != null, "timedEffect != null" );
			Assert.IsTrue( this.spinCurrency != null, "spinCurrency != null" );
		}
	}
}
