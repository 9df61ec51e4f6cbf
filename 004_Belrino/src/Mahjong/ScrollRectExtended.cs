using UnityEngine.UI;

namespace Belrino.Mahjong
{
    /// <summary>
    /// The scroll view the game's lists and maps use.
    /// </summary>
    public class ScrollRectExtended : ScrollRect
    {
    }
}
