/*
 * Teaches the teddy goal in two phases. StartFTUE runs step 0 at once, and the popup's callback
 * points an arrow at the play button and pulses the teddy goal. The next event clears these, and
 * releasing a teddy pauses the game under a popup that blocks the UI after 0.3 seconds. Step 3
 * restores the base time scale, marks the tutorial played and ends it.
 */
using Belrino;
using Belrino.Mahjong;
using UnityEngine;

public class TeddyFTUE : FTUEBase
{
	/// <summary>
	/// The cast throws if the tutorial was started with data that is not a TeddyFTUEData.
	/// </summary>
	TeddyFTUEData ftueData { get { return (TeddyFTUEData)currentData; } }

	public override bool CheckStepData(FTUEBaseData data)
	{
		if (data.gameState == FTUEGameState.Quit)
		{
			EndFTUE();
			return false;
		}
		switch (step)
		{
			case 1:
				return true;
			case 2:
				return data.gameState == FTUEGameState.ReleasedTeddy;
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
					CreateArrow(new BaseFTUEElementData { anchor = ftueData.playButton.transform, offset = new Vector3 { x = -20 }, anchorPos = FTUEAnchorPos.UpperLeft }, null);
					StartPulsing(ftueData.teddyGoal);
				};
				CreatePU(new FTUEPUData { anchor = transform, offset = new Vector3 { y = 161 }, text = I2.Loc.ScriptLocalization.Get("ftue_teddy_1"), characterIndex = 0 }, revealCharacter);
				break;
			case 1:
				EndPulsing(ftueData.teddyGoal);
				currentPu.AnimateOut();
				currentArrow.AnimateOut();
				break;
			case 2:
				CommandLibrary.CommandQueue cmdQueue = new CommandLibrary.CommandQueue();
				cmdQueue.Enqueue(CommandLibrary.Commands.WaitForSeconds(0.3f));
				// Time stops between the 0.3 second wait and the popup, so the release is visible
				// briefly before the game freezes; step 3 undoes this.
				cmdQueue.Enqueue(CommandLibrary.Commands.Do(() => Time.timeScale = 0));
				cmdQueue.Enqueue(CommandLibrary.Commands.Do(() => {
					CreatePU(new FTUEPUData {
						anchor = transform,
						blockUi = true,
						text = I2.Loc.ScriptLocalization.Get("ftue_teddy_2"),
						characterIndex = 0
					}, () => { ClickMode = FTUEClickStepMode.Anywhere; } );
				}));
				StartCoroutine(CommandLibrary.Commands.WaitTillFinishedUnscaled(cmdQueue));
				break;
			case 3:
				SaveAsPlayed();// When finished mark as played
				Time.timeScale = TimeHelper.BaseScale;
				currentPu.AnimateOut(()=>EndFTUE());
				break;
		}
		base.Step(data);
	}
}
