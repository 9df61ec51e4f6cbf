/*
 * Introduces the tournament leaderboard in two parts: a click area, bubble and arrow on the
 * tournament button, then the same on the info button, then a save and end. If the leaderboard
 * page is already active at step 0, the first part is skipped. The skip adds 2 to step and steps
 * again through FTUEManager, with new data carrying the info button.
 */
using I2.Loc;
using UnityEngine;

namespace Belrino.Mahjong
{
	public class TournamentFTUE : FTUEBase
	{
		public TournamentFTUE() : base()
		{
		}

		private TournamentFTUEData ftueData
		{
			get
			{
				return (TournamentFTUEData) currentData;
			}
		}

		public override void StartFTUE()
		{
			Step();
		}

		public override void Step(FTUEBaseData data = null)
		{
			// Cleared only on the skip path, where the manager call does the stepping and
			// base.Step is left out for this call.
			bool baseStep = true;
			
			switch (step)
			{
				case 0:
					if (!PageLeaderBoard.IsActive)
					{
						CreateClickArea(ftueData.tournamentButton, Vector2.zero, new Vector2(1.4f, 1.4f));

						CreatePU(new FTUEPUData
						{
							anchor = transform,
							anchorPos = FTUEAnchorPos.UpperCenter,
							text = ScriptLocalization.Get("ftue_leaderboard_1"),
							characterIndex = 0
						}, () =>
						{
							CreateArrow(new BaseFTUEElementData
							{
								anchor = ftueData.tournamentButton.transform,
								anchorPos = FTUEAnchorPos.LowerRight
							});
						});
					}
					else
					{
						// Adding 2 turns step 0 into 2, the case that reads infoButton from the
						// data it is given.
						step += 2;
						baseStep = false;

						FTUEManager.Instance.StepCurrentFTUE<TournamentFTUE>(new TournamentFTUEData()
						{
							infoButton = ftueData.infoButton
						});
					}
					break;
				
				case 1:
					currentPu.AnimateOut();
					currentArrow.AnimateOut();
					RemoveClickArea();
					break;
				
				case 2:
					// Step 2 reads the info button from this call's data; the explicit cast throws
					// if another data type arrives.
					CreateClickArea(((TournamentFTUEData)data).infoButton, Vector2.zero, new Vector2(0.8f, 0.8f), new Vector2(1.0f, 1.0f));
					CreateArrow(new BaseFTUEElementData
					{
						anchor = ((TournamentFTUEData)data).infoButton.transform,
						anchorPos = FTUEAnchorPos.UpperLeft,
						offset = new Vector2(0, -20)
					});
					
					CreatePU(new FTUEPUData
					{
						anchor = transform,
						anchorPos = FTUEAnchorPos.LowerCenter,
						offset = new Vector2(0, -430),
						text = ScriptLocalization.Get("ftue_leaderboard_2"),
						characterIndex = 0
					});
					break;
				
				case 3:
					RemoveClickArea();
					currentArrow.AnimateOut();
					SaveAsPlayed();
					currentPu.AnimateOut(EndFTUE);
					break;
			}
			
			if (baseStep)
				base.Step(data);
		}
	}
}
