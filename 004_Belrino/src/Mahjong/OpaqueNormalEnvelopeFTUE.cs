/*
 * Shows one blocking bubble about the normal opaque envelope, then ends on the next step.
 * StartFTUE does nothing. CheckStepData accepts only LevelStart at step 0 and rejects data at
 * every other step, and a Quit state at any step ends the tutorial instead. Step 1 saves the
 * tutorial as played, turns clicks off and ends it after the bubble animates out.
 */
using I2.Loc;
using UnityEngine;

namespace Belrino.Mahjong
{
    public class OpaqueNormalEnvelopeFTUE : FTUEBase
    {
		public OpaqueNormalEnvelopeFTUE() : base()
		{
		}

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
					CreatePU(new FTUEPUData { 
						anchor = transform, 
						offset = new Vector2(0, -264), 
						blockUi = true,
						text = ScriptLocalization.Get("ftue_opaqueEnvelopeN_1"),
						characterIndex = 0 }
					);
					break;
				case 1:
					SaveAsPlayed();
					ClickMode = FTUEClickStepMode.Nowhere;
					currentPu.AnimateOut(EndFTUE);
					break;
			}
			
			base.Step(data);
		}

	}
}
