/*
 * One selectable avatar in a picture list: Init records its picture number and shows either the
 * shared Facebook sprite or the given sprite, and a click stores that number as the profile
 * picture setting, syncs the profile and closes the popup.
 */
using Belrino;
using Belrino.Mahjong;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	public class AvatarItem : MonoBehaviour
	{
		public int ImageNumber { get; private set; }

		[SerializeField]
		private Image userPic;

		private void Awake()
		{
			Assert.IsTrue(userPic != null, "userPic != null");
		}

		public void Init(Sprite pic, int number)
		{
			this.ImageNumber = number;

			// The Facebook id ignores the passed sprite and uses InterfaceUserPic.FBPic as it is
			// at Init, so a later change to that sprite is not shown by this item.
			if(number == UserProfile.FacebookProfilePictureId)
			{
				userPic.sprite = InterfaceUserPic.FBPic;
			}
			else
			{
				userPic.sprite = pic;
			}
		}

		public void OnClicked()
		{
			DataFramework.Instance.UserData.Settings.ProfilePictureSpriteId = ImageNumber;
			DataFramework.Instance.UserData.SyncUserProfile(string.Empty);
			PopupManager.Instance.ClosePU(false);
		}
	}
}
