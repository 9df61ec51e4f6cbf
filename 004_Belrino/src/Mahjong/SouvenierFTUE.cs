/*
 * Runs a five-step tutorial about souvenirs. Step 0 shows a message and points an arrow at the
 * souvenir button, whose click area StartFTUE set up, and step 1 hides both and removes the click
 * area. Step 2 needs the caller's SouvenierFTUEData: it hooks the souvenir popup's close to the
 * progress action from the starting data, pulses the missing-souvenir button and shows a message
 * that any click dismisses. Step 3 disables the game blocker and points at the close button. Step
 * 4 stops the pulsing, records the tutorial as played and ends it.
 */
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class SouvenierFTUEData : FTUEBaseData
    {
        public Button closeButton;
        public Button missingSouvenierButton;
        public Button souvenirUIButton;
        /// <summary>
        /// Set as the souvenir popup's OnClose in step 2.
        /// </summary>
        public System.Action progressAction;
        public PopupBase souvenierPU;
    }

    public class SouvenierFTUE : FTUEBase
    {
        /// <summary>
        /// Casts the stored tutorial data, so the tutorial must be started with SouvenierFTUEData.
        /// </summary>
        private SouvenierFTUEData ftueData { get { return (SouvenierFTUEData)currentData; } }

        private Button closeButton;
        /// <summary>
        /// Kept so that step 4 stops pulsing the same object that step 2 started.
        /// </summary>
        private UnityEngine.GameObject pulseTarget;

        public override void StartFTUE()
        {
            CreateClickArea(ftueData.souvenirUIButton);
            Step();
        }

        public override void Step(FTUEBaseData data = null)
        {
            switch (step) {
                case 0:
                    System.Action souvenirUIAction = () => {
                        var arrowData = new BaseFTUEElementData {
                            anchor = ftueData.souvenirUIButton.transform,
                            anchorPos = FTUEAnchorPos.UpperLeft,
                            offset = new UnityEngine.Vector2(-32, 8)
                        };
                        CreateArrow (arrowData);
                    };

                    var puData = new FTUEPUData {
                        anchor = transform,
                        text = I2.Loc.ScriptLocalization.Get("ftue_souvenier_1"),
                        characterIndex = 0
                    };

                    CreatePU(puData, souvenirUIAction);
                    break;

                case 1:
                    currentPu.AnimateOut();
                    currentArrow.AnimateOut();
                    RemoveClickArea();
                    break;
                case 2:
                    // Uses the data passed with this call, not the data the tutorial started with.
                    SouvenierFTUEData d = (SouvenierFTUEData)data;
                    d.souvenierPU.OnClose = ftueData.progressAction;
                    closeButton = d.closeButton;
                    ClickMode = FTUEClickStepMode.Anywhere;
                    pulseTarget = d.missingSouvenierButton.gameObject;
                    StartPulsing(pulseTarget);
                    CreatePU(new FTUEPUData {
                        anchor = transform,
                        offset = new UnityEngine.Vector2 { y = 466 },
                        showOkButton = true,
                        text = I2.Loc.ScriptLocalization.Get("ftue_souvenier_2"),
                        characterIndex = 0,
                    });
                    CreateArrow(new BaseFTUEElementData {
                        anchor = transform,
                        offset = new UnityEngine.Vector2(-26, 343),
                        anchorPos = FTUEAnchorPos.UpperLeft
                    });
                    break;
                case 3:
                    currentPu.AnimateOut();
                    Manager.GameBlocker.enabled = false;
                    // Uses the close button stored in step 2; this step reads no data of its own.
                    CreateClickArea(closeButton);
                    CreateArrow(new BaseFTUEElementData {
                        anchor = closeButton.transform,
                        anchorPos = FTUEAnchorPos.UpperRight
                    });
                    break;
                case 4:
                    EndPulsing(pulseTarget);
                    SaveAsPlayed();
                    EndFTUE();
                    break;
            }
            base.Step(data);
        }
    }
}
