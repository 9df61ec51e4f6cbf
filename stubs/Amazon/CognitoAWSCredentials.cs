// Stand-in for the AWS SDK's Amazon.CognitoIdentity.CognitoAWSCredentials: the player's identity in an identity pool.
// The identity id is generated on the device ("<region>:<guid>") on the first credentials request and cached in
// PlayerPrefs; no identity service is called.
using System;
using Amazon.Runtime;
using UnityEngine;

namespace Amazon.CognitoIdentity
{
    public class CognitoAWSCredentials : AWSCredentials
    {
        const string CachedIdentityIdKeyPrefix = "CognitoIdentity.IdentityId:";

        readonly string identityPoolId;
        readonly RegionEndpoint region;

        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            this.identityPoolId = identityPoolId;
            this.region = region;
        }

        /// <summary>Raised when the identity id is first set (OldIdentityId null) or changes.</summary>
        public event EventHandler<IdentityChangedArgs> IdentityChangedEvent;

        public class IdentityChangedArgs : EventArgs
        {
            public IdentityChangedArgs(string oldIdentityId, string newIdentityId)
            {
                OldIdentityId = oldIdentityId;
                NewIdentityId = newIdentityId;
            }

            public string OldIdentityId { get; private set; }
            public string NewIdentityId { get; private set; }
        }

        string CacheKey { get { return CachedIdentityIdKeyPrefix + identityPoolId; } }

        /// <summary>The identity id of an earlier run or request; null when there is none yet.</summary>
        public string GetCachedIdentityId()
        {
            return PlayerPrefs.HasKey(CacheKey) ? PlayerPrefs.GetString(CacheKey) : null;
        }

        /// <summary>Creates the identity id when there is none, then answers the credentials at once.</summary>
        public void GetCredentialsAsync(AmazonCognitoIdentityCallback<ImmutableCredentials> callback, AsyncOptions options)
        {
            string identityId = GetCachedIdentityId();
            if (string.IsNullOrEmpty(identityId))
            {
                identityId = region.SystemName + ":" + Guid.NewGuid();
                PlayerPrefs.SetString(CacheKey, identityId);
                if (IdentityChangedEvent != null)
                {
                    IdentityChangedEvent(this, new IdentityChangedArgs(null, identityId));
                }
            }
            var credentials = new ImmutableCredentials(identityId, string.Empty, string.Empty);
            callback(new AmazonCognitoIdentityResult<ImmutableCredentials>(credentials, null));
        }

        /// <summary>Forgets the identity id: the next request creates a new one.</summary>
        public void Clear()
        {
            PlayerPrefs.DeleteKey(CacheKey);
        }
    }

    public class AmazonCognitoIdentityResult<T>
    {
        public AmazonCognitoIdentityResult(T response, Exception exception)
        {
            Response = response;
            Exception = exception;
        }

        public T Response { get; private set; }
        public Exception Exception { get; private set; }
    }

    public delegate void AmazonCognitoIdentityCallback<T>(AmazonCognitoIdentityResult<T> result);
}
