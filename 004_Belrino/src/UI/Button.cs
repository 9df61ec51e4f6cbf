/*
 * Filters clicks on a Unity button subclass through a shared block manager: a click goes through
 * when buttons aren't blocked, or when this button's Tag equals the manager's excluded tag. A
 * click that goes through is logged to analytics, handled as a normal click, and then
 * BlockButtons(false, ButtonTag.None) is called.
 */
using Belrino.Extension;
using Belrino.Mahjong;
using Belrino.Mahjong.AnalyticsDataDispatching;
using System.Reflection;

namespace Belrino.UI
{
    public class Button : UnityEngine.UI.Button
    {
        const string UnityEngine_UI_Button_Line = "m_Script: {fileID: 1392445389, guid: f5f67c52d1564df4a8936ccd202a3bd8, type: 3}";
        const string UnityEngine_UI_Button_Line2 = "m_Script: {fileID: 1392445389, guid: f70555f144d8491a825f0804e09c671c, type: 3}";
        const string Belrino_UI_Button_Line = "m_Script: {fileID: 11500000, guid: 745ea74ba33889e4caa64ebd121e7ed9, type: 3}";

        #region variables and properties
        static AnalyticsDataDispatcher Analytics => DataFramework.Instance.AnalyticsDataDispatcher;
        public ButtonTag Tag { get; set; }
        #endregion
        #region EventSystems.IPointerClickHandler implementation
        public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // A blocked click is dropped without any analytics or listener call unless Tag matches
            // ExcludeTag.
            if (!ButtonBlockManager.ButtonsBlocked || Tag == ButtonBlockManager.ExcludeTag)
            {
                Analytics.FireUITouched(new AnalyticsUserInputData
                {
                    UserInputAction = MethodBase.GetCurrentMethod().Name,
                    UserInputTouchPos = eventData.pressPosition.ToString(),
                    UserInputComponentPath = transform.GetGameObjectDepth()
                }, AnalyticsFireMode.GeneralCache);
                base.OnPointerClick(eventData);
                // This runs after the base click, so click listeners still see the block state
                // from before this call.
                DataFramework.Instance.ButtonBlockManager.BlockButtons(false, ButtonTag.None);
            }
        }
        #endregion
    }
}
