/*
 * Supplies Cognito identity-pool AWS credentials to the game and announces when they can be used.
 * The credentials object is built lazily on first read of Credentials. Just after the first frame,
 * Start picks one of three paths: a cached identity (outside WebGL) marks them ready at once, an
 * online device fetches them asynchronously, and an offline device waits for the reachability
 * checker to report a connection. Setting CredentialsReady to true raises OnCredentialsReady with
 * the credentials.
 */
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class AWSCognitoCredentials : MonoBehaviour
    {
        [SerializeField]
        private NetworkReachabilityChecker reachabilityChecker;
        [SerializeField]
        private CredentialsObject credentialsObject;

        private CognitoAWSCredentials credentials;

        private bool credentialsReady;

        /// <summary>
        /// Raised on every set of CredentialsReady to true, not only on a change from false, so
        /// handlers can run more than once.
        /// </summary>
        public event CredentialsReadyCallback OnCredentialsReady;
        public delegate void CredentialsReadyCallback(CognitoAWSCredentials credentials);

        public CognitoAWSCredentials Credentials
        {
            get
            {
                // The Unity SDK initializer is attached to this object before the credentials are
                // constructed from the pool id and configured region.
                if (credentials == null)
                {
                    Debug.Log($"Credentials initialized");
                    Amazon.UnityInitializer.AttachToGameObject(gameObject);
                    credentials = new CognitoAWSCredentials(
                        credentialsObject.Data.CognitoIdentityPoolId,
                        AWSConfiguration.Region);
                }
                return credentials;
            }
        }

        public bool CredentialsReady
        {
            get
            {
                return credentialsReady;
            }
            private set
            {
                credentialsReady = value;
                if (credentialsReady)
                {
                    Debug.Log($"Credentials ready");
                    OnCredentialsReady?.Invoke(Credentials);
                }
            }
        }

        private void Awake()
        {
            Assert.IsTrue(reachabilityChecker != null, "reachabilityChecker != null");
            Assert.IsTrue(credentialsObject != null, "credentialsObject != null");
        }

        private IEnumerator Start()
        {
            // Deferring to the end of the first frame means Credentials is first built here unless
            // another component read it earlier.
            yield return new WaitForEndOfFrame();
            InitCredentials();
            Credentials.IdentityChangedEvent += OnIdentityChanged;
        }

        private void OnNetworkReachabilityChanged(object sender, NetworkReachabilityChangedEventArgs e)
        {
            if (e.NetworkReachability != NetworkReachability.NotReachable)
            {
                // Unsubscribing first keeps later reachability changes from starting further
                // fetches.
                reachabilityChecker.NetworkReachabilityChanged -= OnNetworkReachabilityChanged;
                InitCredentialsAsync();
            }
        }

        private void InitCredentials()
        {
            bool cachedLastCredentials = !String.IsNullOrEmpty(Credentials.GetCachedIdentityId());
            // On WebGL a cached identity is ignored and the credentials are always fetched.
            if (cachedLastCredentials && Application.platform != RuntimePlatform.WebGLPlayer)
            {
                CredentialsReady = true;
            }
            else if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                InitCredentialsAsync();
            }
            else
            {
                // Removing before adding keeps a single subscription if this path runs again.
                reachabilityChecker.NetworkReachabilityChanged -= OnNetworkReachabilityChanged;
                reachabilityChecker.NetworkReachabilityChanged += OnNetworkReachabilityChanged;
            }
        }

        private void InitCredentialsAsync()
        {
            Debug.Log($"InitCredentialsAsync");
            // Setting false raises nothing, since the setter only notifies on true.
            CredentialsReady = false;
            Credentials.GetCredentialsAsync(
                callback: (AmazonCognitoIdentityResult<ImmutableCredentials> result) =>
                {
                    Exception exception = result.Exception;
                    if (exception != null)
                    {
                        AWSCognitoLambda.LogAWSError(
                            exception,
                            Logger.LogCode.AWSCredentialsLoadingError,
                            "Exception while loading AWS credentials.",
                            exception.ToString());
                    }
                    // Ready is set even after a failure, so listeners are notified whether or not
                    // loading succeeded.
                    CredentialsReady = true;
                    return;
                },
                options: null);
        }

        private static void OnIdentityChanged(object sender, CognitoAWSCredentials.IdentityChangedArgs e)
        {
            // An empty old id means a first identity assignment, which is not logged.
            if (!String.IsNullOrEmpty(e.OldIdentityId))
            {
                Logger.Log(Logger.LogCode.AWSCredentialsCannotChange, String.Empty, String.Empty);
            }
        }
    }
}
