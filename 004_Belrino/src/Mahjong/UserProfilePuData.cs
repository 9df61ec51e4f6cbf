/*
 * Popup data carrying the FacebookUserProfile shown by the user profile popup.
 */
namespace Belrino.Mahjong
{
    public class UserProfilePuData : PopupBase.PopupDataBase
    {
        public FacebookUserProfile userProfile;
    }
}
