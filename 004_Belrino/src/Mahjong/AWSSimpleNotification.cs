/*
 * Sets up push notification registration through Amazon SNS once Cognito credentials exist. Start
 * picks the platform notification implementation and subscribes to OnCredentialsReady; the first
 * credentials event builds the SNS client and, if the user reached the push permission level,
 * registers at once when online or waits for a reachability change. RegisterService then calls
 * Register unless the game board is showing.
 */
using UnityEngine;
using UnityEngine.Assertions;
using Amazon.Runtime;
using Amazon.CognitoIdentity;
using Amazon.SimpleNotificationService;

namespace Belrino.Mahjong
{
	public class AWSSimpleNotification : MonoBehaviour
	{
		[SerializeField]
		private UserDataBehaviour userData;

		[SerializeField]
		private NetworkReachabilityChecker reachabilityChecker;

		[SerializeField]
		private AWSCognitoCredentials awsCredentials;

		[SerializeField]
		private AWSCognitoLambda lambda;

		[SerializeField]
		private CredentialsObject credentialsObject;

		[SerializeField]
		private ScreenObserver screenObserver;

		private SimpleNotificationBase notificationService;

		private AmazonSimpleNotificationServiceClient client;

		public SimpleNotificationBase Service { get { return this.notificationService; } }

		private void Awake()
		{
			Assert.IsTrue(this.userData != null, "userData != null");
			Assert.IsTrue(this.reachabilityChecker != null, "reachabilityChecker != null");
			Assert.IsTrue(this.awsCredentials != null, "awsCredentials != null");
			Assert.IsTrue(this.lambda != null, "lambda != null");
			Assert.IsTrue(this.credentialsObject != null, "credentialsObject != null");
			Assert.IsTrue(this.screenObserver != null, "screenObserver != null");
		}

		private void Start()
		{
			// The editor gets its own implementation whatever platform the build targets.
			if (Application.isEditor)
			{
				notificationService = new SimpleNotificationEditor(credentialsObject.Data, lambda);
			}
			else
			{
				switch (Application.platform)
				{
				case RuntimePlatform.IPhonePlayer:
					notificationService = new SimpleNotificationiOS(credentialsObject.Data, lambda, this);
					break;
				case RuntimePlatform.Android:
					notificationService = new SimpleNotificationAndroid(credentialsObject.Data, lambda);
					break;
				case RuntimePlatform.WebGLPlayer:
                    notificationService = new SimpleNotificationWebGL(credentialsObject.Data, lambda);
					break;
				default:
					// Any other platform throws here, so no service exists and OnCredentialsReady
					// is never subscribed.
					throw new System.NotSupportedException("RuntimePlatform " + Application.platform + " is not supported!");
				}
			}


			this.awsCredentials.OnCredentialsReady += this.OnCredentialsReady;
		}

		private void OnCredentialsReady(CognitoAWSCredentials credentials)
		{
			// The null check makes this setup run only on the first credentials event, even if the
			// event fires again.
			if (this.client == null)
			{
				this.client = new AmazonSimpleNotificationServiceClient(this.awsCredentials.Credentials, AWSConfiguration.Region);

				if (this.userData.Settings.PushPermissionLevelReached)
				{
					if (Application.internetReachability != NetworkReachability.NotReachable)
					{
						this.RegisterService();
					}
					else
					{
						// Removing before adding keeps the handler subscribed at most once.
						this.reachabilityChecker.NetworkReachabilityChanged -= this.OnNetworkReachabilityChanged;
						this.reachabilityChecker.NetworkReachabilityChanged += this.OnNetworkReachabilityChanged;
					}

				}
			}
		}

		private void OnNetworkReachabilityChanged(object sender, NetworkReachabilityChangedEventArgs e)
		{
			if (e.NetworkReachability != NetworkReachability.NotReachable)
			{
				// Unsubscribes before registering so one reconnect triggers one registration.
				this.reachabilityChecker.NetworkReachabilityChanged -= this.OnNetworkReachabilityChanged;
				this.RegisterService();
			}
		}

		private void RegisterService()
		{
			// Don't register the service if we are on the gameboard, because registering the service rescedules upcoming notifications
			if (this.screenObserver.Current != Screens.GameBoard)
			{
				this.notificationService.Register();
			}
		}

		private void OnDestroy()
		{
            if (!DataFramework.IsNull)
            {
				this.reachabilityChecker.NetworkReachabilityChanged -= this.OnNetworkReachabilityChanged;
            }
		}

		/// <summary>
		/// On Android, passes a registration id to the Android implementation's HandleRegister; on
		/// other platforms, or if the service is not that type, it does nothing.
		/// </summary>
		private void OnAsyncRegistered(string regId)
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				SimpleNotificationAndroid not = this.notificationService as SimpleNotificationAndroid;
				if (not != null)
				{
					not.HandleRegister(regId);
				}
			}
		}
	}
}
