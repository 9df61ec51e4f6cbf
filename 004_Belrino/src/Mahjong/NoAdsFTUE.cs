/*
 * Runs a two-step tutorial that points the player at the shop button. StartFTUE puts a click area
 * on that button before step 0. Step 0 shows a centered message and, through the popup's callback,
 * an arrow at the button's upper right. Step 1 marks the tutorial as played and ends it.
 */
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class NoAdsFTUEData : FTUEBaseData
    {
        /// <summary>
        /// Target of both the click area and the arrow.
        /// </summary>
        public Button shopButton;
    }

    public class NoAdsFTUE : FTUEBase
    {
        /// <summary>
        /// Casts the stored tutorial data, so this tutorial must be started with NoAdsFTUEData.
        /// </summary>
        private NoAdsFTUEData ftueData { get { return (NoAdsFTUEData)currentData; } }

        public override void StartFTUE()
        {
            CreateClickArea(ftueData.shopButton);
            Step();
        }

        public override void Step(FTUEBaseData data = null)
        {
            switch (step) {
                case 0:
                    System.Action shopAction = () => {
                        var arrowData = new BaseFTUEElementData {
                            anchor = ftueData.shopButton.transform,
                            anchorPos = FTUEAnchorPos.UpperRight,
                        };
                        CreateArrow(arrowData);
                    };

                    var puData = new FTUEPUData {
                        anchor = transform,
                        anchorPos = FTUEAnchorPos.Center,
                        text = I2.Loc.ScriptLocalization.Get("ftue_noAds_1"),
                        characterIndex = 0
                    };

                    CreatePU(puData, shopAction);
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
