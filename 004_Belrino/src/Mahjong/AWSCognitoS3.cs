/*
 * Downloads objects from S3 buckets into local files, writing the received bytes only when the
 * existing local file's MD5 hash does not already equal the object's ETag. The S3 client is built
 * lazily: Start subscribes to the serialized credentials component, and the first credentials
 * delivered create the client that later calls reuse. DownloadFile therefore needs ready
 * credentials and an existing client. Its outcome reaches the caller only through the optional
 * success or failure callbacks, which run from the asynchronous response handler.
 */
using UnityEngine;
using System;
using System.IO;

using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Util;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class AWSCognitoS3 : MonoBehaviour
    {
        public AWSCognitoS3()
            : base()
        {
        }

        #region S3 Bucket Names
        public const string LocalizationBucket = "pairslocalization";
        public const string WorldLevelsBucket = "pairsworldlevels";
        #endregion

        #region Serialized Fields

        [SerializeField]
        private AWSCognitoCredentials awsCredentials;

        #endregion

        #region Private Members

        private AmazonS3Client client;

        #endregion

        private void Awake()
        {
            Assert.IsTrue(awsCredentials != null, "awsCredentials != null");
        }

        // Use this for initialization
        private void Start()
        {
            awsCredentials.OnCredentialsReady += OnCredentialsReady;
        }

        private void OnCredentialsReady(Amazon.CognitoIdentity.CognitoAWSCredentials credentials)
        {
            // Only the first credentials create a client; later notifications leave the existing
            // client in place.
            if (client == null)
            {
                client = new AmazonS3Client(credentials, AWSConfiguration.Region);
            }
        }

        public void DownloadFile(string bucketName, string fileName, string downloadTo, Action<string> onSuccess = null,
            Action<Exception> onFailure = null)
        {
            Assert.IsTrue(awsCredentials.CredentialsReady, "AwsCredentials.CredentialsReady");

            // Wrapping the optional callbacks lets every branch below report an outcome without
            // null checks. A missing callback makes that outcome silent.
            Action<string> callSuccess = path =>
            {
                if (onSuccess != null)
                {
                    onSuccess(path);
                }
            };
            Action<Exception> callFailure = exception =>
            {
                if (onFailure != null)
                {
                    onFailure(exception);
                }
            };

            //Do the request.
            GetObjectRequest request = new GetObjectRequest { BucketName = bucketName,
                Key = fileName };

            client.GetObjectAsync(request, responseObj =>
            {
                // There are three outcomes: an AWS error goes to onFailure, a matching local copy
                // goes straight to onSuccess, and otherwise the bytes are written and checked
                // again.
                if (responseObj.Exception == null)
                {
                    //Verify received data with MD5 hash.
                    string eTag = responseObj.Response.ETag.Replace("\"", string.Empty);
                    string localHash = MD5Utility.GetMD5Hash(downloadTo);
                    bool localFileNotEmpty = !string.IsNullOrEmpty(localHash);
                    bool md5Consistent = eTag.Equals(localHash);
                    // A null or empty local hash, or one differing from the ETag, means the local
                    // file is replaced. For example, ETag "abc" is stripped to abc, and a local
                    // hash of abd triggers a rewrite.
                    if (!localFileNotEmpty || !md5Consistent)
                    {
                        try
                        {
                            //Read & write the local bundle from the received bytes
                            using (Stream responseStream = responseObj.Response.ResponseStream)
                            {
                                var arr = new byte[responseStream.Length]; //For some reason, response.ContentLength is always 0 bytes.
                                responseStream.Read(arr, 0, arr.Length);
                                File.WriteAllBytes(downloadTo, arr);

                                // The written file is hashed again. On a mismatch it is deleted so
                                // a later call will not treat it as a cached copy, and failure is
                                // reported.
                                md5Consistent = eTag.Equals(MD5Utility.GetMD5Hash(downloadTo));
                                if (md5Consistent)
                                {
                                    callSuccess(downloadTo);
                                }
                                else
                                {
                                    File.Delete(downloadTo);
                                    callFailure(new Exception());
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Stream or file errors are reported through onFailure instead of
                            // escaping the callback.
                            callFailure(e);
                        }
                    }
                    else
                    {
                        //Valid copy already exists.
                        callSuccess(downloadTo);
                    }
                }
                else
                {
                    //AWS error
                    callFailure(responseObj.Exception);
                }
            });
        }
    }
}
