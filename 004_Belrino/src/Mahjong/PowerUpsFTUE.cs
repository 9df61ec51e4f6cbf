/*
 * Four tutorial flows, each a subclass of FTUEBase, that guide the player through the power-up and
 * boost buttons. StartFTUE shows the first speech bubble through Step(), blocks input with
 * Manager.BlockEverything and, for the two power-up tutorials, grants free items. Each later
 * Step() call reads the inherited step counter, removes the previous bubble, arrow and click area,
 * and points at the next button. Most bubbles receive a callback that creates a click area and an
 * arrow on the target button and lifts the input block. A tutorial finishes through EndFTUE,
 * either from its last step or, in the three classes that override CheckStepData, on a Quit game
 * state.
 */
using UnityEngine;
using I2.Loc;
using System;
using CommandLibrary;


namespace Belrino.Mahjong
{
	public class PowerUpsFTUE : FTUEBase
	{
		public PowerUpsFTUE() : base () {
		}

		/// <summary>
		/// Casts the inherited currentData to this tutorial's data type, which supplies the bomb,
		/// shuffle and hint buttons; any other data type in currentData makes the cast throw.
		/// </summary>
		private PowerUpsFTUEData ftueData
		{
			get{ return (PowerUpsFTUEData) currentData; }
		}

		/// <summary>
		/// Reports false for every game state; a Quit state also ends the tutorial.
		/// </summary>
		public override bool CheckStepData (FTUEBaseData data)
		{
			if(data.gameState == FTUEGameState.Quit)
				EndFTUE ();
			return false;
		}

		/// <summary>
		/// Step() runs before input is blocked and before 3 bombs, 6 hints and 2 shuffles are
		/// granted. SaveAsPlayed runs at once, so the tutorial counts as played even if the player
		/// quits partway through.
		/// </summary>
		public override void StartFTUE ()
		{
			Step ();
			Manager.BlockEverything = true;
			DataFramework.Instance.UserData.Consumables.AddPowerUpAmount (SpecialType.Bomb, 3);
			DataFramework.Instance.UserData.Consumables.AddPowerUpAmount (SpecialType.Hint, 6);
			DataFramework.Instance.UserData.Consumables.AddPowerUpAmount (SpecialType.Shuffle, 2);
			SaveAsPlayed ();
		}

		public override void Step(FTUEBaseData data = null)
		{
			// The switch reads the current step before base.Step(data) is called at the end, so
			// each case handles the step value that was in effect when this call began.
			switch (step) {
			case 0:
				// Runs when the first bubble's callback fires: it opens a 120x120 click area over
				// the bomb button, points an arrow at its lower left and releases the input block
				// set in StartFTUE.
				Action ArrowAfterBombText = delegate() {
					CreateClickArea (ftueData.bombButton, Vector2.zero, new Vector2 (120f, 120f), null);
					CreateArrow (new BaseFTUEElementData () { 
						anchor = ftueData.bombButton.transform,
						anchorPos = FTUEAnchorPos.LowerLeft
					},null);
					Manager.BlockEverything = false;
				};
				CreatePU (new FTUEPUData () { 
					anchor = this.transform,
					text = ScriptLocalization.Get ("ftue_powerUps_1"),
					characterIndex = 0
				}, ArrowAfterBombText);
				break;
			case 1:
				// Steps 1 and 2 first retire the bubble, arrow and click area from the previous
				// step, then build the new ones for the next button.
				currentPu.AnimateOut ();
				currentArrow.AnimateOut ();
				RemoveClickArea ();
				Action ArrowAfterShuffleText = delegate() {
					Manager.BlockEverything = false;
					CreateClickArea (ftueData.shuffleButton, Vector2.zero, new Vector2 (120f, 120f), null);
					CreateArrow (new BaseFTUEElementData () { 
						anchor = ftueData.shuffleButton.transform,
						anchorPos = FTUEAnchorPos.LowerLeft
					},null);
				};
				CreatePU (new FTUEPUData () { 
					anchor = this.transform,
					text = ScriptLocalization.Get ("ftue_powerUps_3"),
					characterIndex = 0
				}, ArrowAfterShuffleText);
				break;
			case 2:
				currentPu.AnimateOut ();
				currentArrow.AnimateOut ();
				RemoveClickArea ();
				Action afterHintPuAnim = delegate() {
					Manager.BlockEverything = false;
					CreateClickArea (ftueData.hintButton, Vector2.zero, new Vector2 (120f, 120f), null);
					CreateArrow (new BaseFTUEElementData () { 
						anchor = ftueData.hintButton.transform,
						anchorPos = FTUEAnchorPos.LowerLeft
					},null);
				};
				// Switches to Nowhere click mode and waits 5 seconds before showing the hint
				// bubble. The CommandQueue runs as a coroutine on this component, so the wait and
				// the bubble depend on this object staying active.
				ClickMode = FTUEClickStepMode.Nowhere;
				CommandLibrary.CommandQueue q = new CommandLibrary.CommandQueue ();
				q.Enqueue(CommandLibrary.Commands.WaitForSeconds (5));
				q.Enqueue (CommandLibrary.Commands.Do (delegate() {
					CreatePU (new FTUEPUData () { 
						anchor = this.transform,
						text = ScriptLocalization.Get ("ftue_powerUps_2"),
						characterIndex = 0
					}, afterHintPuAnim);
				}));
				StartCoroutine (q.WaitTillFinished (true));
				break;
			case 3:
				// EndFTUE is passed as the animation callback, so the tutorial ends only after the
				// last bubble has animated out.
				currentPu.AnimateOut (EndFTUE);
				break;
			default:
				break;
			}
			base.Step (data);
		}
	}

	public class PowerUpTimeFTUE : FTUEBase
	{
		public PowerUpTimeFTUE() : base () {
		}
		private PowerUpTimeFTUEData ftueData
		{
			get{ return (PowerUpTimeFTUEData) currentData; }
		}

		public override bool CheckStepData (FTUEBaseData data)
		{
			if(data.gameState == FTUEGameState.Quit)
				EndFTUE ();
			return false;
		}

		/// <summary>
		/// Uses the same order as PowerUpsFTUE.StartFTUE but grants a single Time power-up.
		/// </summary>
		public override void StartFTUE ()
		{
			Step ();
			Manager.BlockEverything = true;
			DataFramework.Instance.UserData.Consumables.AddPowerUpAmount (SpecialType.Time, 1);
			SaveAsPlayed ();
		}

		public override void Step(FTUEBaseData data = null)
		{
			switch (step) {
			case 0:
				Action afterPuAnim = delegate () {
					CreateClickArea (ftueData.timeButton, Vector2.zero, new Vector2 (120f, 120f), null);
					CreateArrow (new BaseFTUEElementData () {
						anchor = ftueData.timeButton.transform,
						anchorPos = FTUEAnchorPos.LowerLeft
					}, null);
					Manager.BlockEverything = false;
				};
				// The bubble appears after a 2.5 second delay through DoAfterSeconds. Input stays
				// blocked until its callback sets up the time button's click area and arrow.
				DoAfterSeconds (2.5f, delegate() {
					CreatePU (new FTUEPUData () { 
						anchor = this.transform,
						text = ScriptLocalization.Get ("ftue_powerUpTime_1"),
						characterIndex = 0
					}, afterPuAnim);
				});
				break;
			case 1:
				currentPu.AnimateOut (EndFTUE);
				break;
			default:
				break;
			}
			base.Step (data);
		}
	}

	public class HighlightBoostFTUE : FTUEBase
	{
		public HighlightBoostFTUE() : base (){

		}
		private HighlightBoostFTUEData ftueData
		{
			get{ return (HighlightBoostFTUEData) currentData; }
		}

		/// <summary>
		/// Unlike the power-up tutorials, input is blocked before Step() runs and no items are
		/// granted. SaveAsPlayed waits until the last step.
		/// </summary>
		public override void StartFTUE ()
		{
			Manager.BlockEverything = true;
			Step ();
		}

		/// <summary>
		/// Only an EnterLevel game state reports true. Quit ends the tutorial and reports false,
		/// and every other state reports false.
		/// </summary>
		public override bool CheckStepData (FTUEBaseData data)
		{
			if(data.gameState == FTUEGameState.Quit) {
				EndFTUE ();
				return false;
			}

			return data.gameState == FTUEGameState.EnterLevel;
		}

		public override void Step(FTUEBaseData data = null)
		{
			switch (step) {
			case 0:
				Action arrowAfterText = delegate() {
					Manager.BlockEverything = false;
					// The boost click area uses a (0, 2) offset, a 100x100 size and the extra
					// (1.86, 1.86) argument, and its arrow sits at the upper left, unlike the
					// 120x120 lower-left setup of the power-up tutorials.
					CreateClickArea (ftueData.boost, new Vector2(0f, 2f), new Vector2(100f, 100f), new Vector2(1.86f, 1.86f));
					CreateArrow (new BaseFTUEElementData () { 
						anchor = ftueData.boost.transform,
						anchorPos = FTUEAnchorPos.UpperLeft
					},null);
				};
				// The bubble is moved 7 units down from this transform through offset y = -7.
				CreatePU (new FTUEPUData () { 
					anchor = this.transform,
					offset = new Vector3 () {
						y = -7                        
					},
					text = ScriptLocalization.Get ("ftue_highlightBoost_1"),
					characterIndex = 0
				}, arrowAfterText);
				break;
			case 1:
				currentPu.AnimateOut ();
				currentArrow.AnimateOut ();
				RemoveClickArea ();
				// After the boost is tapped, only an arrow is placed on the play button; this step
				// creates no new click area.
				CreateArrow (new BaseFTUEElementData () { 
					anchor = ftueData.playButton.transform,
					anchorPos = FTUEAnchorPos.UpperLeft,
				},null);
				break;
			case 2:	
				// Records the tutorial as played right before ending it, so a run abandoned before
				// step 2 is not recorded.
				SaveAsPlayed ();
				EndFTUE ();
				break;
			default:
				break;
			}
			base.Step (data);
		}
	}

	public class BombBoostFTUE : FTUEBase
	{
		public BombBoostFTUE() : base (){
		}
		private BombBoostFTUEData ftueData
		{
			get{ return (BombBoostFTUEData) currentData; }
		}

		/// <summary>
		/// Follows the same opening as HighlightBoostFTUE, but this class does not override
		/// CheckStepData.
		/// </summary>
		public override void StartFTUE ()
		{
			Manager.BlockEverything = true;
			Step ();
		}

		public override void Step(FTUEBaseData data = null)
		{
			switch (step) {
			case 0:
				Action arrowAfterText = delegate() {
					Manager.BlockEverything = false;
					CreateClickArea (ftueData.boost, new Vector2(0f, 2f), new Vector2(100f, 100f), new Vector2(1.86f, 1.86f));
					CreateArrow (new BaseFTUEElementData () { 
						anchor = ftueData.boost.transform,
						anchorPos = FTUEAnchorPos.UpperLeft
					},null);
				};
				CreatePU (new FTUEPUData () { 
					anchor = this.transform,
					offset = new Vector3 () {
						y = -7                        
					},
					text = ScriptLocalization.Get ("ftue_bombBoost_1"),
					characterIndex = 0
				}, arrowAfterText);
				break;
			case 1:
				// Finishes as soon as the boost is tapped: the bubble and arrow animate out, the
				// click area is removed, and the tutorial is saved as played before EndFTUE is
				// called.
				currentPu.AnimateOut (EndFTUE);
				currentArrow.AnimateOut ();
				RemoveClickArea ();
				SaveAsPlayed ();
				EndFTUE ();
				break;
			default:
				break;
			}
			base.Step (data);
		}
	}
}
