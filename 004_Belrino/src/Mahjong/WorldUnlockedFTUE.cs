/*
 * Runs a two-step tutorial for a newly unlocked world. Step 0 puts a click area over the world
 * button and shows a popup while input is blocked. When the popup finishes, the block lifts and an
 * arrow points at the button. Step 1 saves the tutorial as played and ends it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class WorldUnlockedFTUEData : FTUEBaseData
    {
        public Button worldButton;
    }

    public class WorldUnlockedFTUE : FTUEBase
    {
        /// <summary>
        /// Casts the base class's currentData, so data of any other type makes this cast throw.
        /// </summary>
        private WorldUnlockedFTUEData ftueData
        {
            get { return (WorldUnlockedFTUEData)currentData; }
        }

        public override void StartFTUE()
        {
            Step();
            // The block is set after Step() and stays on until the popup's onFinished callback
            // clears it.
            Manager.BlockEverything = true;
        }

        public override void Step(FTUEBaseData data = null)
        {
            switch (step)
            {
                case 0:                                
                    CreateClickArea(ftueData.worldButton, new Vector2(0, 18f), new Vector2(365, 370f), new Vector2(2, 2f));

                    // The block lifts and the arrow is created once the popup reports it has finished.
                    System.Action onFinished = () =>
                    {
                        Manager.BlockEverything = false;
                        CreateArrow(new BaseFTUEElementData() { anchor = ftueData.worldButton.transform, anchorPos = FTUEAnchorPos.LowerLeft });
                    };

                    CreatePU(new FTUEPUData() { anchor = transform, offset = new Vector3() { y = -289f }, text = I2.Loc.ScriptLocalization.Get("ftue_newWorld_1"), characterIndex = 0 }, onFinished);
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
