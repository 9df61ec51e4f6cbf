namespace Belrino.Mahjong
{
	/// <summary>
	/// The Editor player has no push service to register with, so Register does nothing; a token
	/// handed in is still sent to the server.
	/// </summary>
	public class SimpleNotificationEditor : SimpleNotificationBase {

		public SimpleNotificationEditor(JsonCredentials credentialsAsset, AWSCognitoLambda lambda) : base(credentialsAsset, lambda) {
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
