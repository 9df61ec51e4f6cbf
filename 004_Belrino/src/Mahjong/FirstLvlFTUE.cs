/*
 * Guides the player through the first level: a bubble and arrow on a button, then arrows at two
 * specific tiles to select and match, then a closing message after the win. CheckStepData decides
 * whether the game state reported for the current step lets the tutorial advance, and a Quit state
 * ends the tutorial at once. CurrentPos holds the tile the player should act on at steps 2 and 3
 * and is cleared at step 4. StartFTUE blocks power-ups and, after the first step, everything else
 * until the first bubble exists.
 */
using System;
using CommandLibrary;
using I2.Loc;
using UnityEngine;

namespace Belrino.Mahjong
{
	public class FirstLvlFTUE : FTUEBase
	{
		private Vector3 pulseBaseScale;

		public FirstLvlFTUE() : base()
		{
		}

		private FirstLevelFTUEData ftueData
		{
			get
			{
				return (FirstLevelFTUEData) currentData;
			}
		}

		/// <summary>
		/// Returns whether incoming data may advance the current step. Step 2 accepts any state,
		/// step 3 needs Selection, steps 4 and 5 need Match, and step 6 needs Won. Steps 0 and 1,
		/// and any other step, reject all data, so a Match arriving at step 3 returns false.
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
					return true;
				case 3:
					return data.gameState == FTUEGameState.Selection;
				case 4:
				case 5:
					return data.gameState == FTUEGameState.Match;
				case 6:
					return data.gameState == FTUEGameState.Won;
			}

			return false;
		}
		
		public override void StartFTUE()
		{
			BlocksPowerUps = true;
			Step();
			Manager.BlockEverything = true;
		}

		public override void Step(FTUEBaseData data = null)
		{
			switch (step)
			{
				case 0:
					// Runs once the welcome bubble exists: it unblocks input, adds the click area
					// and arrow on the button, and starts pulsing the data's anchor.
					Action welcomePuCreated = delegate()
					{
						Manager.BlockEverything = false;

						CreateClickArea(ftueData.button, new Vector2(0, 22.32f), new Vector2(100, 100), new Vector2(3.75f, 1.73f));
						CreateArrow(new BaseFTUEElementData
						{
							anchor = ftueData.button.transform,
							anchorPos = FTUEAnchorPos.UpperLeft
						});

						StartPulsing(ftueData.ftueAnchor);
					};

					CreatePU(new FTUEPUData
					{
						anchor = transform,
						offset = new Vector3
						{
							y = -46
						},
						text = ScriptLocalization.Get("ftue_firstLevel_1"),
						characterIndex = 0
					}, welcomePuCreated);
					break;
				
				case 1:
					currentPu.AnimateOut();
					currentArrow.AnimateOut();

					RemoveClickArea();
					break;

				case 2:
					EndPulsing(ftueData.ftueAnchor);
					// Targets the tile at (4, 1). The bubble below appears at once, while the
					// arrow comes one second later through a queued command that runs as a
					// coroutine.
					CurrentPos = new TilePosition(4, 1);

					CommandLibrary.CommandQueue commandQueue = new CommandLibrary.CommandQueue();
					commandQueue.Enqueue(CommandLibrary.Commands.WaitForSeconds(1));
					commandQueue.Enqueue(CommandLibrary.Commands.Do(delegate()
					{
						CreateArrow(new BaseFTUEElementData
						{
							anchor = transform,
							offset = new Vector3()
							{
								x = -134,
								y = 217
							},
							anchorPos = FTUEAnchorPos.UpperLeft
						});
						

					}));
					StartCoroutine(commandQueue.WaitTillFinished());
					
					CreatePU(new FTUEPUData
					{
						anchor = transform,
						offset = new Vector2
						{
							y = -150
						},
						blockUi = true,
						text = ScriptLocalization.Get("ftue_firstLevel_2"),
						characterIndex = 0
					});
					break;

				case 3:
					currentArrow.AnimateOut();
					
					// Moves the target to the tile at (12, 1), with a new arrow anchored to the
					// upper right instead of the upper left.
					CurrentPos = new TilePosition(12, 1);
					CreateArrow(new BaseFTUEElementData
					{
						anchor = transform,
						offset = new Vector3
						{
							x = 165,
							y = 256.0f,
						},
						anchorPos = FTUEAnchorPos.UpperRight
					});
					break;

				case 4:
					// Clears the tile target and hides the arrow; the step 2 bubble stays until
					// step 5 animates it out and replaces it.
					CurrentPos = null;
					currentArrow.AnimateOut();
					break;

				case 5:
					currentPu.AnimateOut();
					CreatePU(new FTUEPUData
					{
						anchor = transform,
						offset = new Vector2
						{
							y = 210
						},
						blockUi = true,
						text = ScriptLocalization.Get("ftue_firstLevel_3"),
						characterIndex = 0
					});
					break;

				case 6:
					// Saves the tutorial as played before the bubble animates out; EndFTUE runs in
					// the animation's callback.
					SaveAsPlayed();
					currentPu.AnimateOut(EndFTUE);
					break;
					
			}

			base.Step(data);
		}
	}
}
