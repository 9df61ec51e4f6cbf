/*
 * Explains the trunk goal and continues once a level starts. Step 0 shows a bubble, then an arrow
 * at the play button and a pulse on the trunk goal, and step 1 clears them. Step 2 shows a
 * blocking bubble after a 0.3 second wait. Step 3 saves the tutorial as played, sets
 * Time.timeScale to TimeHelper.BaseScale and ends it.
 */
using System;
using I2.Loc;
using UnityEngine;

namespace Belrino.Mahjong
{
	public class TrunkFTUE : FTUEBase
	{
		public TrunkFTUE() : base()
		{
		}

		private TrunkFTUEData ftueData
		{
			get
			{
				return (TrunkFTUEData) currentData;
			}
		}

		/// <summary>
		/// Every step except 2 accepts any data, while step 2 needs LevelStart; a Quit state ends
		/// the tutorial at any step and returns false.
		/// </summary>
		public override bool CheckStepData(FTUEBaseData data)
		{
			if (data.gameState == FTUEGameState.Quit)
			{
				EndFTUE();
				return false;
			}
			
			switch (step)
			{
				case 2:
					return data.gameState == FTUEGameState.LevelStart;
			}

			return true;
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
					Action puCreated = delegate()
					{
						CreateArrow(new BaseFTUEElementData
						{
							anchor = ftueData.playButton.transform,
							offset = new Vector2
							{
								x= - 20,
							},
							anchorPos = FTUEAnchorPos.LeftCenter
						});
						StartPulsing(ftueData.trunkGoal);
					};
					CreatePU(new FTUEPUData
					{
						anchor = transform,
						offset = new Vector2
						{
							y = 161
						},
						text = ScriptLocalization.Get("ftue_trunk1"),
						characterIndex = 0
					}, puCreated);
					break;
				
				case 1:
					currentArrow.AnimateOut();
					currentPu.AnimateOut();
					EndPulsing(ftueData.trunkGoal);
					break;
									
				case 2:
					CommandLibrary.CommandQueue commandQueue = new CommandLibrary.CommandQueue();
					commandQueue.Enqueue(CommandLibrary.Commands.WaitForSeconds(0.3f));
					commandQueue.Enqueue(CommandLibrary.Commands.Do(delegate()
					{
						CreatePU(new FTUEPUData
						{
							anchor = transform,
							blockUi = true,
							anchorPos = FTUEAnchorPos.UpperCenter,
							text = ScriptLocalization.Get("ftue_trunk2"),
							characterIndex = 0
						}, () => {	ClickMode = FTUEClickStepMode.Anywhere; });
					}));
					
					// The queue runs through the unscaled waiter, and step 3 later sets
					// Time.timeScale to TimeHelper.BaseScale.
					StartCoroutine(CommandLibrary.Commands.WaitTillFinishedUnscaled(commandQueue));
					break;
				
				case 3:
					SaveAsPlayed();
					Time.timeScale = TimeHelper.BaseScale;
					currentPu.AnimateOut(EndFTUE);
					break;
			}
			base.Step(data);
		}
	}
}
