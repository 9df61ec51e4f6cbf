/*
 * Shows one bubble with an arrow at the start button and ends at the next step. The click area
 * goes on the button first, and the arrow appears in the bubble's created callback. Step 1 saves
 * the tutorial as played and calls EndFTUE, with no AnimateOut call here.
 */
using System;
using I2.Loc;
using UnityEngine;

namespace Belrino.Mahjong
{
	public class StartGameFTUE : FTUEBase
	{
		public StartGameFTUE() : base()
		{
		}

		private StartGameFTUEData ftueData
		{
			get
			{
				return (StartGameFTUEData) currentData;
			}
		}

		public override void StartFTUE()
		{
			Step();
		}

		public override void Step(FTUEBaseData data = null)
		{
			Action puCreated = null;
			switch (step)
			{
				case 0:
					CreateClickArea(ftueData.button, Vector2.zero, new Vector2(1.4f, 1.4f), null);
					
					puCreated = delegate()
					{
						CreateArrow(new BaseFTUEElementData
						{
							anchor = ftueData.button.transform,
							anchorPos = FTUEAnchorPos.LeftCenter,
						});
					};
					
					CreatePU(new FTUEPUData
					{
						anchor = transform,
						offset = new Vector3
						{
							y = -82
						},
						anchorPos = FTUEAnchorPos.LowerCenter,
						text = ScriptLocalization.Get("ftue_gameStart_2"),
						characterIndex = 0
					}, puCreated);
					break;
				
				case 1:
					SaveAsPlayed();
					EndFTUE();
					break;
			}
			base.Step(data);
		}
	}
}
