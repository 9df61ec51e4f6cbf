/*
 * Runs a two-step tutorial that points the player at a city gate button. StartFTUE shows step 0
 * and then blocks all input. The callback passed to CreatePU in step 0 lifts that block and adds a
 * click area and an arrow on the button taken from OpenGateFTUEData. Step 1 removes the click
 * area, saves the tutorial as played and ends it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class OpenGateFTUEData : FTUEBaseData
    {
        public Button button;
    }

    public class OpenGateFTUE : FTUEBase
    {
        private OpenGateFTUEData ftueData { get { return (OpenGateFTUEData)currentData; } }

        public override void StartFTUE()
        {
            Step();

            // Set after Step has run; the step 0 popup callback is what clears it again.
            FTUEBase.Manager.BlockEverything = true;
        }

        public override void Step(FTUEBaseData data = null)
        {
            switch (step)
            {
                case 0:
                    ClickMode = FTUEClickStepMode.Nowhere;

                    Action middleStep = () =>
                    {
                        FTUEBase.Manager.BlockEverything = false;
                        CreateClickArea(ftueData.button, new Vector2(185, -81), new Vector2(70, 70), new Vector2(5.3f, 2.3f));
                        CreateArrow(new BaseFTUEElementData() { anchor = ftueData.button.transform, anchorPos = FTUEAnchorPos.UpperLeft, offset = new Vector2(150, -100) });
                    };
                    CreatePU(new FTUEPUData() { anchor = this.transform, text = I2.Loc.ScriptLocalization.Get("ftue_openGate_1"), characterIndex = 0 }, middleStep);
                    break;

                case 1:
                    RemoveClickArea();
                    SaveAsPlayed();

                    EndFTUE();
                    break;
            }

            // Runs for every step after the switch, so the step's own work is done first.
            base.Step(data);
        }
    }
}
