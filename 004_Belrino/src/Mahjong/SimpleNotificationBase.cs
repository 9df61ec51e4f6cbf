/*
 * Abstract base for notification registration. It asserts that credentials and an AWSCognitoLambda
 * are non-null and stores them for subclasses. Subclasses implement token-based endpoint creation
 * and registration.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public abstract class SimpleNotificationBase {
		protected JsonCredentials credentialsAsset;
		protected AWSCognitoLambda lambda;

		public SimpleNotificationBase(JsonCredentials credentialsAsset, AWSCognitoLambda lambda) {
			Assert.IsTrue(credentialsAsset != null, "credentialsAsset != null");
			Assert.IsTrue(lambda != null, "lambda != null");

			this.credentialsAsset = credentialsAsset;
			this.lambda = lambda;
		}

		public abstract void CreatePlatformEndpoint(string token);
		public abstract void Register();
	}
}
