/*
 * Points the player at a landmark button. StartFTUE places the click area on the button before the
 * first step. Step 0 shows a bubble and adds an arrow once the bubble exists. Step 1 saves the
 * tutorial as played, removes the click area and arrow, and ends the tutorial after the bubble
 * animates out.
 */
using System;
using I2.Loc;
using UnityEngine;

namespace Belrino.Mahjong
{
	public class LandMarkFixedFTUE : FTUEBase
	{		
		public LandMarkFixedFTUE() : base()
		{
		}

		private LandMarkFixedFTUEData ftueData
		{
			get
			{
				return (LandMarkFixedFTUEData) currentData;
			}
		}

		public override void StartFTUE()
		{
			CreateClickArea(ftueData.landmarkButton, new Vector2(-177, -75f), new Vector2(47,40), new Vector2(8, 4));
			Step();
		}

		public override void Step(FTUEBaseData data = null)
		{
			// Only step 0 assigns this callback; for every other step it stays null.
			Action puCreated = null;
			switch (step)
			{
				case 0:
					puCreated = delegate()
					{
						CreateArrow(new BaseFTUEElementData
						{
							anchor = ftueData.landmarkButton.transform,
							anchorPos = FTUEAnchorPos.UpperRight,
							offset = new Vector2(-200, -87)
						});
					};
					CreatePU(new FTUEPUData
					{
						anchor = transform,
						anchorPos = FTUEAnchorPos.LowerCenter,
						offset = new Vector2(0, -300),
						text = ScriptLocalization.Get("ftue_landmark_1"),
						characterIndex = 0
					}, puCreated);
					break;
				case 1:
					SaveAsPlayed();
					RemoveClickArea();
					currentArrow.AnimateOut();
					currentPu.AnimateOut(EndFTUE);
					break;
			}
			base.Step(data);
		}
	}
}
