using System;
using Belrino.Extension;
using UnityEngine;

namespace Belrino.Mahjong
{
	/// <summary>
	/// Links the device's social platform account (Play Games, Game Center) with the player: after
	/// a sign-in the account is sent to the server and the progress is synced with the progress
	/// stored for it. A refused account is reported to the user data's error listeners.
	/// </summary>
	public class SocialPlatformLoginChangedHelper
	{
		private readonly UserDataBehaviour userData;
		private readonly AWSCognitoLambda lambda;
		private readonly Action<SocialAccountErrorEventArgs> onAccountError;

		public SocialPlatformLoginChangedHelper(UserDataBehaviour userData, AWSCognitoLambda lambda, Action<SocialAccountErrorEventArgs> onAccountError)
		{
			this.userData = userData;
			this.lambda = lambda;
			this.onAccountError = onAccountError;
		}

		/// <summary>
		/// Only a signed-in account is linked; signing out keeps the local progress.
		/// </summary>
		public void OnLoginChanged(bool loginChanged)
		{
			if (!loginChanged || !Social.localUser.authenticated)
			{
				return;
			}

			var loginType = UserDataBehaviour.GetSocialPlatformType();
			lambda.ThirdPartyLogin(loginType, Social.localUser.id, null,
				result => userData.SyncProgress(),
				error => onAccountError(new SocialAccountErrorEventArgs
				{
					ThirdPartyLoginType = loginType,
					ErrorType = error.GetStringValueOrDefault("errorType", string.Empty),
					ErrorMessage = error.GetStringValueOrDefault("errorMessage", string.Empty)
				}),
				exception => Logger.Log(Logger.LogCode.ProgressSyncError, "ThirdPartyLogin failed", exception.Message));
		}
	}
}
