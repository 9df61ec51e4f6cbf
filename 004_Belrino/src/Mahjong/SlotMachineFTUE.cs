/*
 * Teaches the slot machine in two parts, each a click area plus an arrow on a button. StartFTUE
 * puts the click area on the initial data's button and sets GameConfigBehaviour.BlockConfigReload,
 * which stays set until step 3 clears it. Step 1 removes the first bubble, arrow and area. Step 2
 * takes its button from the data passed to that call, not from currentData. Step 3 saves the
 * tutorial as played and ends it.
 */
using System;
using I2.Loc;
using UnityEngine;

namespace Belrino.Mahjong
{
	public class SlotMachineFTUE : FTUEBase
	{
		public SlotMachineFTUE() : base()
		{
		}

		private SlotMachineFTUEData ftueData
		{
			get
			{
				return (SlotMachineFTUEData) currentData;
			}
		}

		public override void StartFTUE()
		{
			CreateClickArea(ftueData.button, Vector2.zero, new Vector2(1.4f,1.4f));
			Step();
			GameConfigBehaviour.BlockConfigReload = true;
		}

		public override void Step(FTUEBaseData data = null)
		{
			switch (step)
			{
				case 0:
					Action puCreated = delegate()
					{
						CreateArrow(new BaseFTUEElementData
						{
							anchor = ftueData.button.transform,
							anchorPos = FTUEAnchorPos.LowerLeft
						});
					};
					CreatePU(new FTUEPUData { 
						anchor = transform, 
						text = ScriptLocalization.Get("ftue_slots_1"), 
						characterIndex = 0, 
						offset = new Vector2(0, -35)
					}, puCreated);
					break;
				case 1:
					currentPu.AnimateOut();
					currentArrow.AnimateOut();
					RemoveClickArea();
					break;
				case 2:
					// The as cast yields null for any other data type, so step 2 needs a
					// SlotMachineFTUEData argument carrying the button.
					CreateClickArea((data as SlotMachineFTUEData).button, new Vector2(0, 0), new Vector2(0.5f, 0.5f), new Vector2(4.9f, 4.9f));
					CreateArrow(new BaseFTUEElementData()
					{
						anchor = (data as SlotMachineFTUEData).button.transform,
						anchorPos = FTUEAnchorPos.LowerLeft,
						offset = new Vector2(20, -23)
					});
					break;
				case 3:
					RemoveClickArea();
					GameConfigBehaviour.BlockConfigReload = false;
					SaveAsPlayed();
					EndFTUE();
					break;
			}

			base.Step(data);
		}
	}
}
