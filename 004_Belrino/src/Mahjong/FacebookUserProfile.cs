/*
 * Profile variant that adds gender, id and name for a Facebook account as plain public fields.
 */
namespace Belrino.Mahjong
{
    public class FacebookUserProfile : UserProfile
    {
        public FacebookUserInformation facebook;

        public class FacebookUserInformation
        {
            public string gender;
            public string id;
            public string name;
        }
    }
}
