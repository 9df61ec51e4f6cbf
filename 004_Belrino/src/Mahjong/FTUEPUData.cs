/*
 * Defines the data passed to tutorial elements. A base class holds the anchor transform, anchor
 * position and offset. The popup subclass adds text, a character index and flags for blocking and
 * buttons.
 */
using UnityEngine;

namespace Belrino.Mahjong
{

    public class FTUEPUData : BaseFTUEElementData
    {
        public bool blockUi;
        public bool showOkButton;
        public bool showYayNay;
        public string text;
        public enum Layout
        {
            Horizontal,
            Vertical
        }
        public int characterIndex;
    }

    /// <summary>
    /// All FTUE Data definitions.
    /// </summary>
    public class BaseFTUEElementData
    {
        public FTUEAnchorPos anchorPos;
        public Transform anchor;
        public Vector3 offset;
    }
}
