/*
 * Single-popup level-start tutorial whose popup is offset by -345 on y and blocks the UI. Step 1
 * marks it played, turns clicks off and ends it once the popup has animated out.
 */
using Belrino.Mahjong;

public class SuperStoneFTUE : FTUEBase
{
	public override bool CheckStepData(FTUEBaseData data)
	{
		// A quit ends the tutorial at any step and never advances it.
		if (data.gameState == FTUEGameState.Quit)
		{
			EndFTUE();
			return false;
		}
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
				CreatePU(new FTUEPUData { anchor = transform, offset = new UnityEngine.Vector2{ y = -345 }, blockUi = true, text = I2.Loc.ScriptLocalization.Get("ftue_superStone_1"), characterIndex = 0 });
				break;
			case 1:
				SaveAsPlayed();// When finished mark as played
				ClickMode = FTUEClickStepMode.Nowhere;
				currentPu.AnimateOut(()=>EndFTUE());
				break;
		}
		base.Step(data);
	}
}
