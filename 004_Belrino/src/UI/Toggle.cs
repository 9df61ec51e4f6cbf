/*
 * A toggle that, unless ButtonBlockManager.ButtonsBlocked is set, reports each click to analytics
 * with the method name, press position and object path. It then runs the normal toggle click and
 * calls BlockButtons(false). While buttons are blocked, clicks are ignored entirely.
 */
using System.Reflection;
using Belrino.Extension;
using Belrino.Mahjong;
using Belrino.Mahjong.AnalyticsDataDispatching;
using UnityEngine.EventSystems;

namespace Belrino.UI
{
  public class Toggle : UnityEngine.UI.Toggle
  {
    private const string UnityEngine_UI_Toggle_Line = "m_Script: {fileID: 2109663825, guid: f70555f144d8491a825f0804e09c671c, type: 3}";
    private const string Belrino_UI_Toggle_Line = "m_Script: {fileID: 11500000, guid: 41ad8d67e682ac244bf0c6be8801d0aa, type: 3}";


    private static AnalyticsDataDispatcher Analytics
    {
      get
      {
        return DataFramework.Instance.AnalyticsDataDispatcher;
      }
    }


    public override void OnPointerClick(PointerEventData eventData)
    {
      if (!ButtonBlockManager.ButtonsBlocked)
      {
        Analytics.FireUITouched(new AnalyticsUserInputData
        {
          UserInputAction = MethodInfo.GetCurrentMethod().Name,
          UserInputTouchPos = eventData.pressPosition.ToString(),
          UserInputComponentPath = transform.GetGameObjectDepth()
        }, AnalyticsFireMode.GeneralCache);

        base.OnPointerClick(eventData);

        DataFramework.Instance.ButtonBlockManager.BlockButtons(false);
      }
    }
  }
}
