/*
 * Profile data adding golden and blue star counts to BaseProfile; FacebookProfilePictureId is the
 * picture id that selects the Facebook photo.
 */
namespace Belrino.Mahjong
{
	public class UserProfile : BaseProfile
	{
		public static int FacebookProfilePictureId = -1;

		public int goldenStarCount;
		public int blueStarCount;
	}
}
