/*
 * Runs a two-step tutorial aimed at a map button. Step 0 puts a click area over the button and
 * shows a centred popup; the arrow at the button is built only through the callback handed to
 * CreatePU. Step 1 fades the popup and arrow out, removes the click area, saves the tutorial as
 * played and ends it. Each call runs the case for the current step and then the base Step.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
    public class BackToMapFTUE : FTUEBase
    {
        private BackToMapFTUEData ftueData => currentData as BackToMapFTUEData;

        public override void StartFTUE()
        {
            Step();
            GameConfigBehaviour.BlockConfigReload = true; //fix for normal playing after ftue (first time restart)
        }

        public override void Step(FTUEBaseData data = null)
        {
            switch (step)
            {
                case 0:
                    CreateClickArea(ftueData.mapButton, Vector2.zero, new Vector2(1.4f, 1.4f));
                    // The arrow is not created here but wrapped in a callback for CreatePU, so it
                    // depends on the popup being shown first.
                    System.Action callback = () => CreateArrow(new BaseFTUEElementData()
                    {
                        anchor = ftueData.mapButton.transform,
                        anchorPos = FTUEAnchorPos.LowerLeft,
                    });
                    CreatePU(new FTUEPUData()
                    {
                        anchor = transform,
                        anchorPos = FTUEAnchorPos.Center,
                        text = I2.Loc.ScriptLocalization.Get("ftue_map_1"),
                        characterIndex = 0
                    }, callback);
                    break;

                case 1:
                    currentPu.AnimateOut();
                    currentArrow.AnimateOut();
                    RemoveClickArea();
                    SaveAsPlayed();
                    EndFTUE();
                    break;
            }
            base.Step(data);
        }
    }
}
