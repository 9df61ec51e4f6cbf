/*
 * Runs a two-step tutorial. Step 0 shows a localized popup and hands CreatePU a callback that
 * points an arrow at the play button and pulses the time goal. Step 1 stops the pulsing, saves the
 * tutorial as played, and ends it once the popup has animated out. Each call finishes with
 * base.Step.
 */
using UnityEngine;
using Belrino.Mahjong;

namespace Belrino.Mahjong
{
    public class TimeFTUE : FTUEBase
    {
        private TimeFTUEData ftueData
        {
            get
            {
                // currentData must be a TimeFTUEData; any other type throws InvalidCastException
                // here.
                return (TimeFTUEData)currentData;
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
                    System.Action createArrow = () => {
                        // The arrow sits 20 units left of the play button's left-center anchor.
                        CreateArrow(new BaseFTUEElementData
                        {
                            anchor = ftueData.playButton.transform,
                            offset = new Vector3 { x = -20 },
                            anchorPos = FTUEAnchorPos.LeftCenter
                        });

                        StartPulsing(ftueData.timeGoal);
                    };

                    CreatePU(new FTUEPUData
                    {
                        anchor = transform,
                        offset = new Vector3 { y = 161 },
                        text = I2.Loc.ScriptLocalization.Get("ftue_time_1"),
                        characterIndex = 0
                    }, createArrow);


                    break;
                case 1:
                    EndPulsing(ftueData.timeGoal);
                    SaveAsPlayed();
                    // EndFTUE is passed as the callback, so the tutorial ends only after the
                    // popup's exit animation.
                    currentPu.AnimateOut(EndFTUE);
                    break;
            }
            base.Step(data);
        }
    }
}
