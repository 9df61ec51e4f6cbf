using UnityEngine;
using System.Reflection;
using UnityEngine.EventSystems;
using Belrino.Mahjong.AnalyticsDataDispatching;
using Belrino.Extension;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Wrapper for Unity's InputField
    /// </summary>
    public class InputField : UnityEngine.UI.InputField
    {
        #region properties

        /// <summary>
        /// Gets the Analytics DataDispatcher
        /// </summary>
        private static AnalyticsDataDispatcher Analytics
        {
            get
            {
                return DataFramework.Instance.AnalyticsDataDispatcher;
            }
        }

        #endregion


        #region methods

        /// <summary>
        /// Implementation of the Pointer-Down interface method.
        /// Calls the method defined in the InputField-Base class.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            // While buttons are blocked the press is swallowed completely, so no interaction is
            // marked.
            if (!ButtonBlockManager.ButtonsBlocked)
            {
                DataFramework.Instance.ButtonBlockManager.MarkButtonInteraction(true);
                base.OnPointerDown(eventData);
            }
        }

        /// <summary>
        /// Implementation of the Pointer-Up interface method.
        /// Calls the method defined in the InputField-Base class.
        /// </summary>
        public override void OnPointerUp(PointerEventData eventData)
        {
            // Interaction is cleared on every pointer up, even when the matching down was
            // swallowed.
            DataFramework.Instance.ButtonBlockManager.MarkButtonInteraction(false);
            base.OnPointerUp(eventData);
        }

        /// <summary>
        /// Implementation of the Pointer-Click interface method.
        /// Calls the method defined in the InputField-Base class.
        /// </summary>
        public override void OnPointerClick(PointerEventData eventData)
        {
            if (!ButtonBlockManager.ButtonsBlocked)
            {
                AnalyticsUserInputData data = new AnalyticsUserInputData()
                {
                    UserInputAction = MethodBase.GetCurrentMethod().Name,
                    UserInputTouchPos = eventData.pressPosition.ToString(),
                    UserInputComponentPath = this.transform.GetGameObjectDepth()
                };

                Analytics.FireUITouched(data, AnalyticsFireMode.GeneralCache);
                base.OnPointerClick(eventData);
                // Buttons are unblocked after the base click runs.
                DataFramework.Instance.ButtonBlockManager.BlockButtons(false, UI.ButtonTag.None);
            }
        }

        #endregion
    }
}
