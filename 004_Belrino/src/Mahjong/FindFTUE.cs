/*
 * Shows one bubble about what to find, picking the text by the data's find type, and ends on the
 * next step. StartFTUE sets Manager.BlockEverything after showing the bubble, and the bubble's
 * created callback clears it. Step 1 turns clicks off, saves the tutorial as played and ends it
 * after the bubble animates out.
 */
using I2.Loc;
using UnityEngine;

namespace Belrino.Mahjong
{
	public class FindFTUE : FTUEBase
	{
		/// <summary>
		/// Localization keys for the bubble text; any find type other than Star uses the souvenir
		/// key.
		/// </summary>
		private static readonly string StarTag = "ftue_find_stars";
		private static readonly string SouvenierTag = "ftue_find_souveniers";
		
		public FindFTUE() : base()
		{
		}

		private FindFTUEData ftueData
		{
			get
			{
				return (FindFTUEData) currentData;
			}
		}

		public override void StartFTUE()
		{
			Step();
			Manager.BlockEverything = true;
		}

		public override void Step(FTUEBaseData data = null)
		{
			switch (step)
			{
				case 0:
					string tag = ftueData.type == FindFTUEData.FindType.Star ? StarTag : SouvenierTag;
					FTUEPUData welcomePuData = new FTUEPUData
					{
						anchor = transform,
						offset = new Vector3
						{
							y = 100
						},
						anchorPos = FTUEAnchorPos.UpperCenter,
						showOkButton = true,
						text = ScriptLocalization.Get(tag),
						characterIndex = 0
					};

					CreatePU(welcomePuData, () =>
					{
						Manager.BlockEverything = false;
					});

					ClickMode = FTUEClickStepMode.Anywhere;
					break;
					
				case 1:
					ClickMode = FTUEClickStepMode.Nowhere;
					SaveAsPlayed();
					currentPu.AnimateOut(EndFTUE);
					break;
			}
			base.Step(data);
		}
	}
}
