/*
 * Runs a two-step tutorial that points the player at the continue button for one special type.
 * Starting it blocks all input. One second later the block is lifted and a click area and an arrow
 * are placed on the button. The next step records the tutorial as played for that type, uploads
 * the progress and ends the tutorial. Each Step call runs the branch for the current step and then
 * passes the same data on to the base Step.
 */
using System;
using I2.Loc;
using UnityEngine;

namespace Belrino.Mahjong
{
    [CreateAssetMenu(menuName = "FTUE/ContinueFTUE", fileName = "ContinueFTUE")]
    public class ContinueFTUE: FTUEBase
    {
        private ContinueFTUEData ftueData => (ContinueFTUEData) currentData;

        public override void StartFTUE() {
            Step();

            // This is set after Step(), which is safe because case 0 only schedules the unblock
            // one second ahead. Input therefore stays blocked until the click area and arrow
            // exist.
            Manager.BlockEverything = true;
        }

        private string continueText {
            get {
                // This maps the special type to its localized continue prompt. Any type other than
                // Shuffle, Bomb or Time yields an empty string.
                switch(ftueData.type) {
                    case SpecialType.Shuffle:
                        return ScriptLocalization.Get("ftue_continue_shuffle");
                    case SpecialType.Bomb:
                        return ScriptLocalization.Get("ftue_continue_bomb");
                    case SpecialType.Time:
                        return ScriptLocalization.Get("ftue_continue_time");
                    default:
                        return "";
                }
            }
        }

        protected override void SaveAsPlayed() {
            // The played flag is stored per SpecialType, so marking Bomb as played leaves Shuffle
            // and Time unmarked.
            DataFramework.Instance.UserData.Progress.SetContinueFTUEPlayedSetting(ftueData.type, true);
            DataFramework.Instance.UserData.UploadFTUESpecific();
        }

        public override void Step(FTUEBaseData data = null) {
            switch(step) {
                case 0:
                    System.Action postAction = () => {
                        Manager.BlockEverything = false;
                        CreateClickArea(ftueData.continueButton, new Vector2() { y = 16 }, new Vector2(100, 100), new Vector2(3.4f, 1.75f));
                        CreateArrow(new BaseFTUEElementData() {
                            anchor = ftueData.continueButton.transform,
                            anchorPos = FTUEAnchorPos.UpperLeft,
                            offset = new Vector2() {
                                y = -10
                            }
                        });
                    };

                    DoAfterSeconds(1, postAction);
                    break;

                case 1:
                    SaveAsPlayed();
                    EndFTUE();
                    break;
            }

            base.Step(data);
        }
    }
}
