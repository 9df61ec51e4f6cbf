/*
 * Shows a short tutorial for a score boost. Input is blocked while a popup appears, and the
 * popup's follow-up action lifts the block and puts a click area and an arrow on the boost. The
 * next step saves the tutorial as played and ends it once the popup has animated out. The arrow
 * and click area are removed at the same time.
 */
using System;
using I2.Loc;
using UnityEngine;

namespace Belrino.Mahjong
{
    [CreateAssetMenu(menuName = "FTUE/ScoreBoostFTUE", fileName = "ScoreBoostFTUE")]
    public class ScoreBoostFTUE: FTUEBase
    {
        private ScoreBoostFTUEData ftueData => (ScoreBoostFTUEData) currentData;

        public override void StartFTUE() {
            // Blocking is set before Step(), and it is lifted only inside the popup's follow-up
            // action. The boost cannot be pressed until the arrow and click area point at it.
            Manager.BlockEverything = true;
            Step();
        }

        public override void Step(FTUEBaseData data = null) {
            switch(step) {
                case 0:
                    System.Action postAction = () => {
                        Manager.BlockEverything = false;
                        // The click area sits 2 units above the boost's centre, with a second size
                        // of (1.86, 1.86).
                        CreateClickArea(ftueData.boost, new Vector2(0, 2), new Vector2(100, 100), new Vector2(1.86f, 1.86f));
                        CreateArrow(new BaseFTUEElementData() {
                            anchor = ftueData.boost.transform,
                            offset = new Vector2() {
                                x = 16,
                                y = 23
                            },
                            anchorPos = FTUEAnchorPos.UpperRight
                        });
                    };

                    var dt = new FTUEPUData() {
                        anchor = transform,
                        offset = new Vector3() {
                            y = -7,
                        },
                        text = ScriptLocalization.Get("ftue_scoreBoost_1"),
                        characterIndex = 0
                    };

                    CreatePU(dt, postAction);
                    break;

                case 1:
                    // Progress is saved before any animation starts, so the flag is recorded even
                    // though EndFTUE waits for the popup.
                    SaveAsPlayed();

                    // EndFTUE runs only when the popup animation completes. The arrow and click
                    // area are cleared straight away rather than waiting for it.
                    currentPu.AnimateOut(EndFTUE);
                    currentArrow.AnimateOut();
                    RemoveClickArea();
                    break;
            }

            base.Step(data);
        }
    }
}
