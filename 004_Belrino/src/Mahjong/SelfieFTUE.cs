/*
 * Runs a two-step tutorial that points at the selfie button. Step 0 places a click area on the
 * button at once and then shows a speech popup whose callback adds the arrow. Step 1 animates both
 * out, removes the click area, saves the tutorial as played and ends it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class SelfieFTUEData : FTUEBaseData
    {
        public Button selfieButton;
    }

    public class SelfieFTUE : FTUEBase
    {
        private SelfieFTUEData ftueData { get { return (SelfieFTUEData)currentData; } }

        public override void StartFTUE()
        {
            Step();
        }

        public override void Step(FTUEBaseData data = null)
        {
            switch (step)
            {
                case 0:
                    // Created before the popup, unlike the profile tutorial, which adds its click
                    // area only in the popup callback.
                    CreateClickArea(ftueData.selfieButton, Vector2.zero, new Vector2(140, 140));

                    Action middleStep = () =>
                    {
                        CreateArrow(new BaseFTUEElementData() { anchor = ftueData.selfieButton.transform, anchorPos = FTUEAnchorPos.LowerLeft });
                    };
                    CreatePU(new FTUEPUData() { anchor = this.transform, anchorPos = FTUEAnchorPos.Center, text = I2.Loc.ScriptLocalization.Get("ftue_landmark_2"), characterIndex = 0 }, middleStep);
                    break;

                case 1:
                    currentPu.AnimateOut();
                    currentArrow.AnimateOut();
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
