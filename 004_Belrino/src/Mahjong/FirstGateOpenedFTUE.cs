/*
 * Runs a two-step tutorial that pauses the game behind a message popup and resumes it once the
 * player clicks. Step 0 freezes time, shows the popup and makes any click advance. Step 1 restores
 * the base time scale, records the tutorial as played and ends it after the popup animates out.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
    public class FirstGateOpenedFTUE : FTUEBase
    {
        public override void StartFTUE()
        {
            Step();
            // Input stays blocked from here until the popup callback passed in step 0 clears the
            // flag.
            FTUEBase.Manager.BlockEverything = true;
        }

        public override void Step(FTUEBaseData data = null)
        {
            switch (step) {
                case 0:
                    Time.timeScale = 0f;
                    var ftueData = new FTUEPUData {
                        anchor = transform,
                        offset = new Vector3 { y = -289 },
                        showOkButton = true,
                        text = I2.Loc.ScriptLocalization.Get("ftue_firstGateOpened"),
                        characterIndex = 0
                    };
                    CreatePU(ftueData, () => {
                        FTUEBase.Manager.BlockEverything = false;
                    });
                    ClickMode = FTUEClickStepMode.Anywhere;
                    break;
                case 1:
                    Time.timeScale = TimeHelper.BaseScale;
                    ClickMode = FTUEClickStepMode.Nowhere;
                    SaveAsPlayed();
                    currentPu.AnimateOut(EndFTUE);
                    break;
            }
            base.Step(data);
        }
    }
}
