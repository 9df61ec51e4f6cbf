/*
 * Identifiers for the layers that can block dragging, starting at zero.
 */
namespace Belrino.Mahjong
{
    public enum DragBlocker
    {
        Main = 0, Popup, Spinner, Comeback
    }
}
