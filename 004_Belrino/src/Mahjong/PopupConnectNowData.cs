/*
 * Popup data carrying the action to run when connecting is chosen.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class PopupConnectNowData : PopupBase.PopupDataBase
    {
        public Action ConnectAction { get; set; }
    }
}
