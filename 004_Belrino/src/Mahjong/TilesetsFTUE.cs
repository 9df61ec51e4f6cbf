/*
 * Introduces tilesets over two screens: first a click area and arrow on the tileset button, then a
 * bubble and the play button on the next screen. Step 1 clears the first screen's bubble, arrow
 * and area. Step 2 keeps the data passed to it in step2Data, because steps 3 and 4 use its play
 * button after that call returns. Step 4 saves the tutorial as played, marks the tileset level as
 * reached in the user progress and uploads it.
 */
using System;
using I2.Loc;
using UnityEngine;

namespace Belrino.Mahjong
{
	public class TilesetsFTUE : FTUEBase
	{
		/// <summary>
		/// Set at step 2 and null before then, so step 3 needs step 2 to have received a
		/// TilesetsFTUEData.
		/// </summary>
		private TilesetsFTUEData step2Data;
		
		public TilesetsFTUE() : base()
		{
		}

		private TilesetsFTUEData ftueData
		{
			get
			{
				return (TilesetsFTUEData) currentData;
			}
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
					Action	puCreated = delegate()
					{
						// The click area comes with the arrow, once the bubble is shown, as step 1
						// removes both.
						CreateClickArea(ftueData.tilesetButton, Vector2.zero, new Vector2(1.4f,1.4f));
						CreateArrow(new BaseFTUEElementData
						{
							anchor = ftueData.tilesetButton.transform,
							anchorPos = FTUEAnchorPos.LowerLeft
						});
					};
					CreatePU(new FTUEPUData
					{
						anchor = transform,
						anchorPos = FTUEAnchorPos.UpperCenter,
						offset = new Vector2(0, -29),
						text = ScriptLocalization.Get("ftue_tilesets_1"),
						characterIndex = 0
					}, puCreated);
					break;
				
				case 1:
					currentPu.AnimateOut();
					currentArrow.AnimateOut();
					RemoveClickArea();
					break;
				
				case 2:
					step2Data = data as TilesetsFTUEData;

					CreatePU(new FTUEPUData
					{
						anchor = transform,
						anchorPos = FTUEAnchorPos.LowerCenter,
						offset = new Vector2(0, 170),
						showOkButton = true,
						text = ScriptLocalization.Get("ftue_tilesets_2"),
						characterIndex = 0
					}, () => { ClickMode = FTUEClickStepMode.Anywhere; });
					break;
				
				case 3:
					CreateClickArea(step2Data.playButton, Vector2.zero, new Vector2(0.7f, 0.7f), new Vector2(3.7f, 1.7f));
					// The click area on the play button goes in at once, but its arrow appears
					// only after the bubble finishes animating out.
					currentPu.AnimateOut(() =>
					{
						CreateArrow(new BaseFTUEElementData
						{
							anchor = step2Data.playButton.transform,
							anchorPos = FTUEAnchorPos.UpperLeft,
							offset = new Vector2(0, 20)
						});
					});
					break;
				
				case 4:
					RemoveClickArea();
					SaveAsPlayed();
					// EndFTUE is passed to the arrow's exit animation, while the progress flag and
					// the upload below run in this same call.
					currentArrow.AnimateOut(EndFTUE);
					DataFramework.Instance.UserData.Progress.TileSetsLevelReached = true;
					DataFramework.Instance.UserData.UploadTileSetsSpecific();
					break;
			}
			base.Step(data);
		}
	}
}
