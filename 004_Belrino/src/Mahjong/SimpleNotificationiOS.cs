namespace Belrino.Mahjong
{
	/// <summary>
	/// Push registration on iOS. The device is not part of this build, so Register asks for
	/// nothing; a token handed in is sent to the server like on the other platforms.
	/// </summary>
	public class SimpleNotificationiOS : SimpleNotificationBase {

		public SimpleNotificationiOS(JsonCredentials credentialsAsset, AWSCognitoLambda lambda, AWSSimpleNotification owner) : base(credentialsAsset, lambda) {
		}

		public override void Register() {
		}

		public override void CreatePlatformEndpoint(string token) {
			lambda.sendSNSTokenAsync(token, null,
				error => Logger.Log(Logger.LogCode.AWSSimpleNotificationFailedToRegister, "Token not sent", error.ToJson()),
				exception => Logger.Log(Logger.LogCode.AWSSimpleNotificationFailedToRegister, "Token not sent", exception.Message));
		}
	}
}
