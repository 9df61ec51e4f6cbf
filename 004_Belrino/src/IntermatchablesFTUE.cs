/*
 * Two-popup tutorial that also sets BlocksPowerUps, which FTUEManager.HandlePowerupBlocking
 * checks. The level start shows the first popup, and the first match swaps it for a second popup
 * placed higher. The next match marks the tutorial played and ends it.
 */
using Belrino.Mahjong;

public class IntermatchablesFTUE : FTUEBase
{
	public override bool CheckStepData(FTUEBaseData data)
	{
		if (data.gameState == FTUEGameState.Quit)
		{
			EndFTUE();
			return false;
		}
		switch (step)
		{
			case 0:
				return data.gameState == FTUEGameState.LevelStart;
			case 1:
			case 2:
				return data.gameState == FTUEGameState.Match;
		}
		return false;
	}

	public override void StartFTUE()
	{
		BlocksPowerUps = true;
	}

	public override void Step(FTUEBaseData data = null)
	{
		switch (step)
		{
			case 0:
				
				CreatePU(new FTUEPUData { anchor = transform, offset = new UnityEngine.Vector2{ y = -144 }, blockUi = true, text = I2.Loc.ScriptLocalization.Get("ftue_intermatchables_1"), characterIndex = 0 });
				break;
			case 1:
				// The old popup is animated out without a callback, so the new one appears while
				// the old one leaves.
				currentPu.AnimateOut();
				CreatePU(new FTUEPUData { anchor = transform, blockUi = true, offset = new UnityEngine.Vector2{ y = 146 }, text = I2.Loc.ScriptLocalization.Get("ftue_intermatchables_2"), characterIndex = 0 });
				break;
			case 2:
				SaveAsPlayed();// When finished mark as played
				currentPu.AnimateOut(()=>EndFTUE());
				break;
		}
		base.Step(data);
	}
}
