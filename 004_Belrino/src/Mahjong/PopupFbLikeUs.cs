/*
 * Marks its auto-popup confirmed, opens the social page link, then closes itself.
 */
namespace Belrino.Mahjong
{
    public class PopupFbLikeUs : PopupBase
    {
        public void Like()
        {
            ConfirmAutoPopup();

            URLHelper.OpenURL("https://www.facebook.com/exampletilegamepage/");
            ClosePU(false);
        }
    }
}
