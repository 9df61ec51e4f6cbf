/*
 * Popup data holding two optional callbacks, both null until a caller assigns them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
namespace Belrino.Mahjong
{
    public class ComebackPopupData : PopupBase.PopupDataBase
    {
        public Action finishedAction = null;
        public Action claimAction = null;

    }
}
