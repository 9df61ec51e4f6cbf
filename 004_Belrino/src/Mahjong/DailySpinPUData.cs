/*
 * Popup data for the daily spin popup, adding nothing to PopupDataBase.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
    public class DailySpinPUData : PopupBase.PopupDataBase
    {
    }
}
