/*
 * Shows an error popup when the user data reports a social login account error. The popup is
 * chosen by login provider and by whether the message mentions cognito.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UI = UnityEngine.UI;

namespace Belrino.Mahjong
{
	public class UserDataFacebookValidator : MonoBehaviour
	{
		private static UserDataBehaviour UserData
		{
			get { return DataFramework.Instance.UserData; }
		}

		private static PopupManager popupManager
		{
			get { return PopupManager.Instance; }
		}

		private void Awake()
		{
			// Removing before adding keeps this instance subscribed at most once.
			UserData.SocialAccountErrorOccured -= OnSocialAccountErrorOccured;
			UserData.SocialAccountErrorOccured += OnSocialAccountErrorOccured;
		}

		void OnSocialAccountErrorOccured(object sender, SocialAccountErrorEventArgs e)
		{
			// Events with any other error type are ignored.
			if (e.ErrorType == "account Error")
			{
				switch (e.ThirdPartyLoginType)
				{
					case ThirdPartyLoginTypes.Facebook:
						// For both providers, a message that contains cognito maps to the conflict
						// error between them, and any other message maps to the provider's own
						// account error.
						if (e.ErrorMessage.Contains("cognito"))
						{
							popupManager.ShowErrorPU(ErrorType.FacebookConflictGooglePlayAccountError);
						}
						else {
							popupManager.ShowErrorPU(ErrorType.FacebookAccountError);
						}
						break;
					case ThirdPartyLoginTypes.PlayService:
						if (e.ErrorMessage.Contains("cognito"))
						{
							popupManager.ShowErrorPU(ErrorType.GooglePlayConflictFacebookAccountError);
						}
						else
						{
							popupManager.ShowErrorPU(ErrorType.GooglePlayAccountError);
						}
						break;
					default:
						popupManager.ShowErrorPU(ErrorType.Unknown);
						break;
				}
			}
		}

		private void OnDestroy()
		{
			// UserData is reached through DataFramework, so unsubscribing is skipped once
			// DataFramework is gone.
			if (!DataFramework.IsNull)
			{
				UserData.SocialAccountErrorOccured -= OnSocialAccountErrorOccured;
			}
		}
	}
}
