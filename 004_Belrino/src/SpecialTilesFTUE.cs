/*
 * Single-popup tutorial shown at level start, without an offset and without blocking the UI. The
 * next step marks it played and ends it after the popup animates out.
 */
using Belrino.Mahjong;

public class SpecialTilesFTUE : FTUEBase
{
	FTUEGameState firstCoveredState;

	public override bool CheckStepData(FTUEBaseData data)
	{
		if (data.gameState == FTUEGameState.Quit)
		{
			EndFTUE();
			return false;
		}
		// Only step 0 reacts to events, so step 1 is never reached through
		// FTUEManager.StepCurrentFTUE.
		switch (step)
		{
			case 0:
				return data.gameState == FTUEGameState.LevelStart;
		}
		return false;
	}

	public override void StartFTUE()
	{
	}

	public override void Step(FTUEBaseData data = null)
	{
		switch (step)
		{
			case 0:
				ClickMode = FTUEClickStepMode.Anywhere;
				CreatePU(new FTUEPUData { anchor = transform, text = I2.Loc.ScriptLocalization.Get("ftue_specialTiles_1"), characterIndex = 0 });
				break;
			case 1:
				SaveAsPlayed();// When finished mark as played
				currentPu.AnimateOut(()=>EndFTUE());
				break;
		}
		base.Step(data);
	}
}
