/*
 * Walks the player through the challenges button in three steps. StartFTUE puts a click area over
 * the configured challengesButton, runs the first step and sets
 * GameConfigBehaviour.BlockConfigReload, which stays set until the last step clears it. Step
 * switches on the inherited step counter. Step 0 shows a localized popup that brings in an arrow
 * at the button. Step 1 swaps these for a second popup with an OK button, and any click moves on.
 * Step 2 records the tutorial as played and ends it. Every call then passes data on to base.Step.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
    public class ChallengesFTUE : FTUEBase
    {
        /// <summary>
        /// Casts the base class's currentData on each read, so the tutorial must be given
        /// ChallengesFTUEData or any access here throws InvalidCastException.
        /// </summary>
        private ChallengesFTUEData ftueData
        {
            get
            {
                return (ChallengesFTUEData)currentData;
            }
        }

        public override void StartFTUE()
        {
            // The click area is created before the first Step runs because step 1 removes it.
            CreateClickArea(ftueData.challengesButton, Vector2.zero, new Vector2(80f, 80f), new Vector2(2f, 2f));
            Step();
            GameConfigBehaviour.BlockConfigReload = true;
        }

        public override void Step(FTUEBaseData data = null)
        {
            switch (step)
            {
                case 0:
                    // Passed to CreatePU as its callback rather than invoked here.
                    System.Action spawnArrow = delegate
                    {
                        CreateArrow(new BaseFTUEElementData()
                        {
                            anchor = ftueData.challengesButton.transform,
                            anchorPos = FTUEAnchorPos.UpperRight,
                            offset = new Vector2()
                            {
                                x = -30,
                                y = 3f
                            }
                        }, null);
                    }; 

                    CreatePU(new FTUEPUData()
                    {
                        anchor = transform,                        
                        text = I2.Loc.ScriptLocalization.Get("ftue_challenges_1"), 
                        characterIndex = 0

                    }, spawnArrow);
                    break;

                case 1:
                    // Relies on currentArrow and currentPu that step 0 created; the new popup is
                    // built in spawnBox, which goes to the old popup's AnimateOut.
                    currentArrow.AnimateOut();
                    RemoveClickArea();
                    ClickMode = FTUEClickStepMode.Anywhere;

                    System.Action spawnBox = delegate
                    {
                        CreatePU(new FTUEPUData()
                        {
                            anchor = transform,
                            offset = new Vector2()
                            {
                                y = 453f
                            },
                            showOkButton = true,
                            text = I2.Loc.ScriptLocalization.Get("ftue_challenges_2"),
                            characterIndex = 0
                        }, null);
                    };

                    currentPu.AnimateOut(spawnBox);

                    break;

                case 2:
                    // Clears the block set in StartFTUE before the tutorial ends.
                    GameConfigBehaviour.BlockConfigReload = false;
                    SaveAsPlayed();
                    EndFTUE();
                    break;
            }

            base.Step(data);
        }
    }
}
