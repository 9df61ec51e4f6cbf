// Stand-in for the AWS SDK's Amazon.Runtime core types: credentials, the async call result and callback, the
// unmarshalling error.
using System;

namespace Amazon.Runtime
{
    /// <summary>The credentials a client signs its calls with.</summary>
    public abstract class AWSCredentials
    {
    }

    /// <summary>One set of resolved keys.</summary>
    public class ImmutableCredentials
    {
        public ImmutableCredentials(string accessKey, string secretKey, string token)
        {
            AccessKey = accessKey;
            SecretKey = secretKey;
            Token = token;
        }

        public string AccessKey { get; private set; }
        public string SecretKey { get; private set; }
        public string Token { get; private set; }
    }

    /// <summary>Options of an async call; the stand-in uses none.</summary>
    public class AsyncOptions
    {
    }

    /// <summary>The outcome of an async service call: the response, or the exception that stopped it.</summary>
    public class AmazonServiceResult<TRequest, TResponse>
    {
        public AmazonServiceResult(TRequest request, TResponse response, Exception exception)
        {
            Request = request;
            Response = response;
            Exception = exception;
        }

        public TRequest Request { get; private set; }
        public TResponse Response { get; private set; }
        public Exception Exception { get; private set; }
    }

    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject);

    /// <summary>A service answer that could not be read.</summary>
    public class AmazonUnmarshallingException : Exception
    {
        public AmazonUnmarshallingException(string message) : base(message) { }
    }
}
