/*
 * A popup with no behaviour of its own beyond PopupBase.
 */
namespace Belrino.Mahjong
{
    public class PopupDog : PopupBase
    {
    }
}
