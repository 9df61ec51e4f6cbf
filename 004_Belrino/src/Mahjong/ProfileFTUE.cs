/*
 * Runs a five-step tutorial for the profile's social area and tileset selection. Step 0 shows a
 * speech popup whose callback adds a click area and an arrow on the social button, and step 1
 * clears them. Step 2 stores the data passed in, which carries the tileset button, and shows a
 * popup with an OK button after which any click advances. Step 3 highlights the tileset button.
 * Step 4 saves the tutorial as played and ends it after the arrow animates out, then marks
 * tilesets as reached and uploads that flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class ProfileFTUEData : FTUEBaseData
    {
        public Button socialButton;
        public Button tilesetButton;
    }

    public class ProfileFTUE : FTUEBase
    {
        private ProfileFTUEData ftueData { get { return (ProfileFTUEData)currentData; } }

        public override void StartFTUE()
        {
            Step();
        }

        /// <summary>
        /// Filled in step 2 and read in step 3, where the data parameter is not used.
        /// </summary>
        private ProfileFTUEData step2Data;

        public override void Step(FTUEBaseData data = null)
        {
            switch (step)
            {
                case 0:
                    Action middleStep = () =>
                    {
                        // The click area comes with the arrow, once the bubble is shown, as step 1 removes both. Its
                        // size is given as a scale factor, unlike the pixel size used by the selfie tutorial.
                        CreateClickArea(ftueData.socialButton, Vector2.zero, new Vector2(1.4f, 1.4f));
                        CreateArrow(new BaseFTUEElementData() { anchor = ftueData.socialButton.transform, anchorPos = FTUEAnchorPos.LowerRight });
                    };
                    CreatePU(new FTUEPUData() { anchor = this.transform, anchorPos = FTUEAnchorPos.UpperCenter, offset = new Vector2() { y = -100 }, text = I2.Loc.ScriptLocalization.Get("ftue_social_1"), characterIndex = 0 }, middleStep);
                    break;

                case 1:
                    currentPu.AnimateOut();
                    currentArrow.AnimateOut();
                    RemoveClickArea();
                    break;

                case 2:
                    // Uses "as", so data of another type leaves this null and step 3 would then
                    // throw.
                    step2Data = (data as ProfileFTUEData);

                    CreatePU(new FTUEPUData() { anchor = this.transform, anchorPos = FTUEAnchorPos.LowerCenter, offset = new Vector2() { y = 170 }, showOkButton = true, text = I2.Loc.ScriptLocalization.Get("ftue_social_2"), characterIndex = 0 },
                        ()=>
                        {
                            ClickMode = FTUEClickStepMode.Anywhere;
                        });
                break;

                case 3:
                    CreateClickArea(step2Data.tilesetButton, Vector2.zero, new Vector2(.5f, .5f), new Vector2(9f, 2f));

                    // The arrow appears only after the popup has finished animating out.
                    currentPu.AnimateOut(() => {CreateArrow(new BaseFTUEElementData() { anchor = step2Data.tilesetButton.transform, anchorPos = FTUEAnchorPos.UpperLeft, offset = new Vector2(50, 3) });  });
                    break;

                case 4:
                    RemoveClickArea();
                    SaveAsPlayed();
                    // EndFTUE is deferred until the arrow finishes animating out.
                    currentArrow.AnimateOut(EndFTUE);

                    DataFramework.Instance.UserData.Progress.TileSetsLevelReached = true;

                    DataFramework.Instance.UserData.UploadTileSetsSpecific(); //This makes sure the user can have access to his/her tilesets.

                    break;
            }

            // Runs for every step after the switch, so the step's own work is done first.
            base.Step(data);
        }
    }
}
