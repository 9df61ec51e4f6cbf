/*
 * Points the player at a spin button twice. Step 0 adds a click area on the initial data's button
 * and a bubble whose created callback adds the arrow, and step 1 removes all three. Step 2
 * rebuilds the area and arrow on the button carried by the data passed to Step.
 * GameConfigBehaviour.BlockConfigReload is set in StartFTUE after the first step and cleared at
 * step 3, which saves the tutorial as played and ends it.
 */
using System;
using I2.Loc;
using UnityEngine;

namespace Belrino.Mahjong
{
	public class SpinFTUE : FTUEBase
	{
		public SpinFTUE() : base()
		{
		}

		private SpinFTUEData ftueData
		{
			get
			{
				return (SpinFTUEData) currentData;
			}
		}

		public override void StartFTUE()
		{
			Step();
			GameConfigBehaviour.BlockConfigReload = true;
		}

		public override void Step(FTUEBaseData data = null)
		{
			switch (step)
			{
				case 0:
					CreateClickArea(ftueData.spinButton, Vector2.zero, new Vector2(1.4f,1.4f));
				
					Action puCreated = delegate()
					{
						CreateArrow(new BaseFTUEElementData
						{
							anchor = ftueData.spinButton.transform,
							anchorPos = FTUEAnchorPos.LowerLeft
						});
					};
					CreatePU(new FTUEPUData
					{
						anchor = transform,
						anchorPos = FTUEAnchorPos.Center,
						text = ScriptLocalization.Get("ftue_spin_1"),
						characterIndex = 0
					}, puCreated);
					break;
				case 1:
					currentPu.AnimateOut();
					currentArrow.AnimateOut();
					RemoveClickArea();
					break;
				case 2:
					// Reads the button from this call's data rather than currentData; any other
					// data type leaves spinData null.
					SpinFTUEData spinData = data as SpinFTUEData;
					CreateClickArea(spinData.spinButton, new Vector2(0, 0), new Vector2(0.5f, 0.5f), new Vector2(4.9f, 4.9f));
					CreateArrow(new BaseFTUEElementData
					{
						anchor = spinData.spinButton.transform,
						anchorPos = FTUEAnchorPos.UpperLeft,
						offset = new Vector2(0, -17)
					});
					break;
				case 3:
					GameConfigBehaviour.BlockConfigReload = false;
					SaveAsPlayed();
					EndFTUE();
					break;
			}
			base.Step(data);
		}
	}
}
