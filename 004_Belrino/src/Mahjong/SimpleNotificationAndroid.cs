using UnityEngine;

namespace Belrino.Mahjong
{
	/// <summary>
	/// Push registration on Android: the notification plugin registers with the sender id from
	/// the credentials and answers through AWSSimpleNotification.OnAsyncRegistered, whose id
	/// reaches HandleRegister and is sent to the server as the device's endpoint token.
	/// </summary>
	public class SimpleNotificationAndroid : SimpleNotificationBase {

		public SimpleNotificationAndroid(JsonCredentials credentialsAsset, AWSCognitoLambda lambda) : base(credentialsAsset, lambda) {
		}

		public override void Register() {
			using (var notificationHandler = new AndroidJavaClass("com.melvolor.mahjongcity.NotificationHandler")) {
				notificationHandler.CallStatic("registerForPushNotifications", credentialsAsset.GoogleConsoleProjectNumber);
			}
		}

		/// <summary>
		/// An empty id means the registration failed on the device.
		/// </summary>
		public void HandleRegister(string registrationId) {
			if (string.IsNullOrEmpty(registrationId)) {
				Logger.Log(Logger.LogCode.AWSSimpleNotificationFailedToRegister, "No registration id", string.Empty);
				return;
			}

			CreatePlatformEndpoint(registrationId);
		}

		public override void CreatePlatformEndpoint(string token) {
			lambda.sendSNSTokenAsync(token, null,
				error => Logger.Log(Logger.LogCode.AWSSimpleNotificationFailedToRegister, "Token not sent", error.ToJson()),
				exception => Logger.Log(Logger.LogCode.AWSSimpleNotificationFailedToRegister, "Token not sent", exception.Message));
		}
	}
}
