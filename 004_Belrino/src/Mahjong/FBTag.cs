/*
 * Shows a user's picture and keeps it current through PictureChanged; setting ConnectedUser moves
 * the subscription over.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	/// <summary>
	/// A friend's picture tag on the map and in lists, bound to its Facebook user.
	/// </summary>
	public class FBTag : MonoBehaviour
	{
		[SerializeField]
		Image picture;

		[SerializeField]
		GameObject frame;

		FBUser connectedUser;

		public FBUser ConnectedUser
		{
			get { return connectedUser; }
			set
			{
				// Unsubscribes from the old user, so its later picture changes no longer replace
				// this tag's sprite.
				if (connectedUser != null)
				{
					connectedUser.PictureChanged -= SwapPicture;
				}
				connectedUser = value;
				if (connectedUser != null)
				{
					connectedUser.PictureChanged += SwapPicture;
					// If the user has no picture yet, the current sprite stays until
					// PictureChanged fires.
					if (connectedUser.Picture != null)
					{
						SwapPicture(connectedUser.Picture);
					}
				}
			}
		}

		public void SwapPicture(Sprite sprite)
		{
			picture.sprite = sprite;
		}

		public void SetPictureWithoutFrame(Sprite sprite)
		{
			SwapPicture(sprite);
			frame.SetActive(false);
		}

		void OnDestroy()
		{
			// Setting null unsubscribes from the user.
			ConnectedUser = null;
		}
	}
}
