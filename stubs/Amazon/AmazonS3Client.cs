// Stand-in for the AWS SDK's Amazon.S3 client: GetObject reads <LocalRoot>/<bucket>/<key> from a local folder set by
// the player or a test. The ETag is the file's MD5 in lowercase hex, in quotes; a missing file answers a NoSuchKey
// (404) exception. The answer comes on a later frame, as the SDK's does.
using System;
using System.IO;
using System.Net;
using Amazon.Runtime;
using Amazon.S3.Model;
using Amazon.S3.Util;

namespace Amazon.S3
{
    public class AmazonS3Client
    {
        /// <summary>The folder that holds one sub-folder per bucket; null answers every object as missing.</summary>
        public static string LocalRoot;

        public AmazonS3Client(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        public void GetObjectAsync(string bucketName, string key, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback, AsyncOptions options = null)
        {
            GetObjectAsync(new GetObjectRequest { BucketName = bucketName, Key = key }, callback, options);
        }

        /// <summary>Reads the object and answers the callback on a later frame.</summary>
        public void GetObjectAsync(GetObjectRequest request, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback, AsyncOptions options = null)
        {
            string path = LocalRoot == null ? null : Path.Combine(LocalRoot, request.BucketName, request.Key);
            if (path == null || !File.Exists(path))
            {
                var notFound = new AmazonS3Exception("The specified key does not exist: " + request.BucketName + "/" + request.Key, HttpStatusCode.NotFound);
                StandIns.NextFrame.Run(() => callback(new AmazonServiceResult<GetObjectRequest, GetObjectResponse>(request, null, notFound)));
                return;
            }
            var response = new GetObjectResponse
            {
                ETag = "\"" + ETagUtil.ComputeETag(path) + "\"",
                ResponseStream = new MemoryStream(File.ReadAllBytes(path)),
            };
            StandIns.NextFrame.Run(() => callback(new AmazonServiceResult<GetObjectRequest, GetObjectResponse>(request, response, null)));
        }
    }

    public class AmazonS3Exception : Exception
    {
        public AmazonS3Exception(string message, HttpStatusCode statusCode) : base(message)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; private set; }
    }
}

namespace Amazon.S3.Model
{
    public class GetObjectRequest
    {
        public string BucketName { get; set; }
        public string Key { get; set; }
    }

    public class GetObjectResponse
    {
        /// <summary>The MD5 of the content in lowercase hex, in double quotes.</summary>
        public string ETag { get; set; }
        public Stream ResponseStream { get; set; }
    }
}

namespace Amazon.S3.Util
{
    public static class ETagUtil
    {
        /// <summary>The MD5 of the file in lowercase hex, as S3 gives it for a single-part upload.</summary>
        public static string ComputeETag(string path)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            using (var stream = File.OpenRead(path))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
    }
}
