/*
 * Runs a two-step tutorial. Step 0 sets the click mode to Anywhere and shows one UI-blocking popup
 * with an OK button. Step 1 saves the tutorial as played, sets the click mode to Nowhere and ends
 * the tutorial only after the popup has animated out.
 */
using I2.Loc;
using UnityEngine;
namespace Belrino.Mahjong
{
    public class SouvenierUiFTUE : FTUEBase
    {
        #region Generic flow
        public override void StartFTUE()
        {
            Step();
        }

        public override void Step(FTUEBaseData data = null)
        {
            switch (step)
            {
                case 0:
                    ClickMode = FTUEClickStepMode.Anywhere;
                    CreatePU(new FTUEPUData()
                    {
                        anchor = transform,
                        blockUi = true,
                        showOkButton = true,
                        text = ScriptLocalization.Get("ftue_souvenierUi_1"),
                        characterIndex = 0
                    });
                    break;

                case 1:
                    SaveAsPlayed();
                    ClickMode = FTUEClickStepMode.Nowhere;
                    currentPu.AnimateOut(EndFTUE);
                    break;
            }
            base.Step(data);
        }

        #endregion
    }
}
