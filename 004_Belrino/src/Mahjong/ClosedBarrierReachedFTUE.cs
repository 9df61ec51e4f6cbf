/*
 * Walks the player through a closed barrier as a chain of steps, where each call to Step runs the
 * case for the current step value and then passes the data on to base.Step. StartFTUE shows the
 * first bubble and sets Manager.BlockEverything after that first Step, and the bubble's created
 * callback sets it back to false. Step 1 points an arrow and a click area at the data's button.
 * Step 3 clears them and shows a closing bubble, and step 4 saves the tutorial as played and ends
 * it.
 */
using System;
using I2.Loc;
using UnityEngine;

namespace Belrino.Mahjong
{
	public class ClosedBarrierReachedFTUE : FTUEBase
	{
		public ClosedBarrierReachedFTUE() : base()
		{
		}

		/// <summary>
		/// Casts currentData to this tutorial's data type, so any other non-null data type throws
		/// an invalid cast exception here.
		/// </summary>
		private ClosedBarrierReachedFTUEData ftueData
		{
			get
			{
				return (ClosedBarrierReachedFTUEData) currentData;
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
					FTUEPUData welcomePuData = new FTUEPUData
					{
						anchor = transform,
						showOkButton = true,
						text = ScriptLocalization.Get("ftue_closedBarrier_1"),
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
					currentPu.AnimateOut();
				
					// Input is unblocked, and the click area and arrow are added, only once the
					// second bubble reports that it has been created.
					Action puCreated = delegate()
					{
						Manager.BlockEverything = false;
						CreateClickArea(ftueData.button, new Vector2(185, -81f), new Vector2(70, 70), new Vector2(5.30f, 2.30f));

						CreateArrow(new BaseFTUEElementData
						{
							anchor = ftueData.button.transform,
							anchorPos = FTUEAnchorPos.UpperLeft,
							offset = new Vector2(150, -100)
						});
					};
				
					CreatePU(new FTUEPUData
					{
						anchor = transform,
						text = ScriptLocalization.Get("ftue_closedBarrier_2"),
						characterIndex = 0
					}, puCreated);
					break;

				// Step 2 adds nothing of its own and only passes through to base.Step.
				case 2:
					
					break;
				
				case 3:
					currentPu.AnimateOut();
					currentArrow.AnimateOut();
					RemoveClickArea();

					ClickMode = FTUEClickStepMode.Anywhere;
					
					CreatePU(new FTUEPUData
					{
						anchor = transform,
						text = ScriptLocalization.Get("ftue_closedBarrier_3"),
						offset = new Vector2
						{
							y = 237
						},
						characterIndex = 0,
						showOkButton = true
					});
					
					break;
				
				case 4:
					RemoveClickArea();
					SaveAsPlayed();
					EndFTUE();
					break;
			}

			base.Step(data);
		}
	}
}
