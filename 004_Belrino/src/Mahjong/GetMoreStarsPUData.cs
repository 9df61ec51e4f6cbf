/*
 * Popup data carrying the collected amount as preformatted text.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
    public class GetMoreStarsPUData : PopupBase.PopupDataBase
    {
        public string collectedAmountString;
    }
}
