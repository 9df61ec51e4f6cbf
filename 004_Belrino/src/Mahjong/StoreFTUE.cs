/*
 * Declares store tutorial data holding one store button, plus a tutorial whose Step only calls the
 * base Step, since its single case is empty.
 */
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;
namespace Belrino.Mahjong
{
    public class StoreFTUEData : FTUEBaseData
    {
        public Button storeButton;
    }

    public class StoreFTUE : FTUEBase
    {
        private StoreFTUEData ftueData => currentData as StoreFTUEData;

        #region Generic flow

        public override void Step(FTUEBaseData data = null)
        {
            switch (step)
            {
                case 0:

                    break;
            }

            base.Step(data);
        }
        #endregion
    }
}
