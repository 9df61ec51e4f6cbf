/*
 * Teaches gold goals in two phases. StartFTUE runs step 0 at once, and the popup's callback points
 * an arrow at the play button and pulses the gold goal. The next event clears these, and the first
 * gold match pauses the game under a popup that blocks the UI. Step 3 restores the time scale,
 * marks the tutorial played and ends it.
 */
using Belrino;
using Belrino.Mahjong;
using UnityEngine;

public class GoldFTUE : FTUEBase
{
	/// <summary>
	/// The cast throws if the tutorial was started with data that is not a GoldFTUEData.
	/// </summary>
	GoldFTUEData ftueData { get { return (GoldFTUEData)currentData; } }

	public override bool CheckStepData(FTUEBaseData data)
	{
		if (data.gameState == FTUEGameState.Quit)
		{
			EndFTUE();
			return false;
		}
		switch (step)
		{
			// Step 1 accepts every event that is not a quit, so the first one after the intro
			// dismisses the arrow, the popup and the pulse.
			case 1:
				return true;
			case 2:
				return data.gameState == FTUEGameState.GoldMatch;
		}
		return false;
	}

	public override void StartFTUE()
	{
		Step(null);
	}

	public override void Step(FTUEBaseData data = null)
	{
		switch (step)
		{
			case 0:
				System.Action revealCharacter = () => {
					CreateArrow(new BaseFTUEElementData { anchor = ftueData.playButton.transform, offset = new Vector3 { x = -20.0f }, anchorPos = FTUEAnchorPos.LeftCenter }, null);
					StartPulsing(ftueData.goldGoal);
				};
				CreatePU(new FTUEPUData { anchor = transform, offset = new Vector3 { y = 161 }, text = I2.Loc.ScriptLocalization.Get("ftue_gold_1"), characterIndex = 0 }, revealCharacter);
				break;
			case 1:
				currentArrow.AnimateOut();
				currentPu.AnimateOut();
				EndPulsing(ftueData.goldGoal);
				break;
			case 2:
                CommandLibrary.CommandQueue cmdQueue = new CommandLibrary.CommandQueue();
				cmdQueue.Enqueue(CommandLibrary.Commands.WaitForSeconds(0.3f));
				// Time stops between the 0.3 second wait and the popup, so the match is visible
				// briefly before the game freezes; step 3 undoes this.
				cmdQueue.Enqueue(CommandLibrary.Commands.Do(() => Time.timeScale = 0));
				cmdQueue.Enqueue(CommandLibrary.Commands.Do(() => {
					CreatePU(new FTUEPUData {
						anchor = transform,
						blockUi = true,
						anchorPos = FTUEAnchorPos.UpperCenter,
						text = I2.Loc.ScriptLocalization.Get("ftue_gold_2"),
						characterIndex = 0
					}, () => { ClickMode = FTUEClickStepMode.Anywhere; } );
				}));
				StartCoroutine(CommandLibrary.Commands.WaitTillFinishedUnscaled(cmdQueue));
				break;
			case 3:
				SaveAsPlayed();// When finished mark as played
				// Restores TimeHelper.BaseScale rather than 1, so a scale chosen in the debug menu
				// survives the pause.
				Time.timeScale = TimeHelper.BaseScale;
				currentPu.AnimateOut(()=>EndFTUE());
				break;
		}
		base.Step(data);
	}
}
