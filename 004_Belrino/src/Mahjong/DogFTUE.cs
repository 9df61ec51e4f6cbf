/*
 * Shows two dialogue bubbles in turn, from two different characters, and then ends. Step 0 shows
 * the first bubble with an OK button. Step 1 swaps it for the second bubble only after the first
 * has animated out. Step 2 saves the tutorial as played and ends it once the last bubble is gone.
 */
using I2.Loc;
using UnityEngine;

namespace Belrino.Mahjong
{
	public class DogFTUE : FTUEBase
	{
		public DogFTUE() : base()
		{
		}
		
		public override void StartFTUE()
		{
			Step();
		}

		public override void Step(FTUEBaseData data = null)
		{
			switch (step)
			{
				case 0:
					ClickMode = FTUEClickStepMode.Anywhere;
					
					CreatePU(new FTUEPUData
					{
						anchor = transform,
						offset = new Vector2
						{
							y = -355
						},
						showOkButton = true,
						text = ScriptLocalization.Get("ftue_dog_1"),
						characterIndex = 1
					});
					break;
				
				case 1:
					// Click stepping is off while the first bubble animates out, and its callback
					// turns it back on together with the new bubble.
					ClickMode = FTUEClickStepMode.Nowhere;
					currentPu.AnimateOut(() =>
					{
						ClickMode = FTUEClickStepMode.Anywhere;
					
						CreatePU(new FTUEPUData
						{
							anchor = transform,
							offset = new Vector2
							{
								y = 213
							},
							showOkButton = true,
							text = ScriptLocalization.Get("ftue_dog_2"),
							characterIndex = 0
						});
					});
					break;
				
				case 2:
					SaveAsPlayed();
					currentPu.AnimateOut(EndFTUE);
					break;
			}
						
			base.Step(data);
		}
	}
}
