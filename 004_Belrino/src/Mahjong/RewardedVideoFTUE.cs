/*
 * Walks the player through a rewarded-video offer, placing the popup, click areas and arrows
 * according to the RewardedVideoType. Step 0 shows a yes/no popup while input is fully blocked and
 * masked. Step 1 swaps it for a second popup with a click area on the offer's target. Step 2
 * clears those and ends the tutorial for FreeHeart only. For the other types, steps 3 and 4
 * highlight a target passed in through the step data, then save progress and end. CheckStepData
 * refuses data whose game state is Interaction.
 */
using System;
using I2.Loc;
using UnityEngine;

namespace Belrino.Mahjong
{
    [CreateAssetMenu(menuName = "FTUE/RewardedVideoFTUE", fileName = "RewardedVideoFTUE")]
    public class RewardedVideoFTUE: FTUEBase
    {
        private RewardedVideoFTUEData ftueData => (RewardedVideoFTUEData) currentData;

        public override void StartFTUE() {
            Step();

            Manager.BlockEverything = true;
            Manager.BlockWithMask = true;
        }

        public override bool CheckStepData(FTUEBaseData data) {
            return data.gameState != FTUEGameState.Interaction;
        }

        /// <summary>
        /// Any type outside the three handled cases yields an empty string, so the step-0 popup
        /// would show no text.
        /// </summary>
        private string continueText {
            get {
                switch(ftueData.type) {
                    case RewardedVideoType.FreeHighlightBoost:
                        return ScriptLocalization.Get("ftue_rewardedVideo_highlight");
                    case RewardedVideoType.FreeHeart:
                        return ScriptLocalization.Get("ftue_rewardedVideo_heart");
                    case RewardedVideoType.FreeGold:
                        return ScriptLocalization.Get("ftue_rewardedVideo_gold");
                    default:
                        return "";
                }
            }
        }

        protected override void SaveAsPlayed() {
            DataFramework.Instance.UserData.Progress.SetRewardedFTUEPlayedSetting(ftueData.type, true);
            DataFramework.Instance.UserData.UploadFTUESpecific();
        }

        private void End() {
            SaveAsPlayed();
            EndFTUE();
        }

        public override void Step(FTUEBaseData data = null) {
            switch(step) {


                case 0:

                    // Only FreeHeart moves the first popup, 179 units below centre.
                    // FreeHighlightBoost and FreeGold keep it centred at 0.
                    float offset_y_0 = 0;
                    switch(ftueData.type) {
                        case RewardedVideoType.FreeHighlightBoost:
                            break;
                        case RewardedVideoType.FreeHeart:
                            offset_y_0 = -179;
                            break;
                        case RewardedVideoType.FreeGold:
                            break;
                    }

                    ClickMode = FTUEClickStepMode.Nowhere;

                    CreatePU(new FTUEPUData() {
                        anchor = transform,
                        anchorPos = FTUEAnchorPos.Center,
                        showYayNay = true,
                        offset = new Vector2() {
                            y = offset_y_0
                        },
                        characterIndex = 0,
                        text = continueText,
                    });
                    break;


                case 1:

                    float offset_y_1 = 0;
                    // These defaults apply when a type overrides nothing: zero offsets, unit sizes
                    // and a LowerLeft arrow. For example, FreeGold changes only the first size, to
                    // (1.4, 1.4), so its popup stays centred and its arrow stays LowerLeft.
                    Vector2 clickOffset = Vector2.zero, clickSize = Vector2.one, clickSize2 = Vector2.one;
                    FTUEAnchorPos anchorPos = FTUEAnchorPos.LowerLeft;

                    switch(ftueData.type) {
                        case RewardedVideoType.FreeHighlightBoost:
                            clickOffset = new Vector2(0, -12.8f);
                            clickSize = Vector2.one * 30;
                            clickSize2 = new Vector2(5, 5.85f);
                            offset_y_1 = 188;
                            break;
                        case RewardedVideoType.FreeHeart:
                            clickSize2 = new Vector2(2.5f, 3.3f);
                            offset_y_1 = 188;
                            break;
                        case RewardedVideoType.FreeGold:
                            clickSize = Vector2.one * 1.4f;
                            break;
                    }

                    // The yes/no popup leaves and the click area appears at once. The arrow is
                    // created only through the action handed to CreatePU with the second popup.
                    currentPu.AnimateOut();
                    CreateClickArea(ftueData.clickTarget, clickOffset, clickSize, clickSize2);
                    System.Action postAction_1 = () => {
                        CreateArrow(new BaseFTUEElementData() {
                            anchor = ftueData.clickTarget.transform,
                            anchorPos = anchorPos
                        });
                    };
                    CreatePU(new FTUEPUData() {
                        anchor = transform,
                        anchorPos = FTUEAnchorPos.Center,
                        offset = new Vector2() {
                            y = offset_y_1
                        },
                        text = ScriptLocalization.Get("ftue_rewardedVideo_2"),
                        characterIndex = 0
                    }, postAction_1);


                    break;


                case 2:

                    RemoveClickArea();
                    currentArrow.AnimateOut();
                    // FreeHeart finishes here once the popup has animated out. The other types
                    // stay open for step 3.
                    currentPu.AnimateOut(() => {
                        if(ftueData.type == RewardedVideoType.FreeHeart) {
                            End();
                        }
                    });

                    break;


                case 3:

                    // FreeHighlightBoost lifts the popup 357 units with sizes 30 and (7.88, 3.36).
                    // FreeGold drops it 400 units and anchors the arrow LowerRight with a second
                    // size of (2.5, 2.5). FreeHeart keeps the defaults, as it has already ended in
                    // step 2.
                    float offset_y_3 = 0;
                    Vector2 clickOffset_3 = Vector2.zero, clickSize_3 = Vector2.one, clickSize2_3 = Vector2.one;
                    FTUEAnchorPos anchorPos_3 = FTUEAnchorPos.LowerLeft;

                    switch(ftueData.type) {
                        case RewardedVideoType.FreeHighlightBoost:
                            clickSize_3 = Vector2.one * 30;
                            clickSize2_3 = new Vector2(7.88f, 3.36f);
                            offset_y_3 = 357;
                            break;
                        case RewardedVideoType.FreeHeart:
                            break;
                        case RewardedVideoType.FreeGold:
                            anchorPos_3 = FTUEAnchorPos.LowerRight;
                            clickSize2_3 = Vector2.one * 2.5f;
                            offset_y_3 = -400;
                            break;
                    }

                    // Step 3 needs data to be a RewardedVideoFTUEData holding the new click
                    // target. Any other type fails this cast. Null passes the cast, but the
                    // delayed action then fails on dt.clickTarget.
                    var dt = (RewardedVideoFTUEData) data;

                    System.Action postAction_3 = () => {
                        CreateClickArea(dt.clickTarget, clickOffset_3, clickSize_3, clickSize2_3);
                        CreateArrow(new BaseFTUEElementData() {
                            anchor = dt.clickTarget.transform,
                            anchorPos = anchorPos_3
                        });
                    };
                    CreatePU(new FTUEPUData() {
                        anchor = transform,
                        anchorPos = FTUEAnchorPos.Center,
                        offset = new Vector2() {
                            y = offset_y_3
                        },
                        text = ScriptLocalization.Get("ftue_rewardedVideo_3"),
                        characterIndex = 0
                    }, postAction_3);

                    break;


                case 4:

                    currentArrow.AnimateOut();
                    // End is the completion callback, so saving and ending happen only after the
                    // popup has finished animating out.
                    currentPu.AnimateOut(End);
                    break;
            }

            base.Step(data);
        }
    }
}
