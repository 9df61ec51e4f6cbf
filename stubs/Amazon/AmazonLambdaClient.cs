// Stand-in for the AWS SDK's Amazon.Lambda client. The game's server is not here: each call goes to the handler that a
// test registered for the function name; with none, the call answers a FunctionError as a missing function would.
// A handler that throws answers the "Unhandled" FunctionError with the error as payload, as a failing function does.
// The answer comes on a later frame, as the SDK's does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Amazon.Lambda.Model;
using Amazon.Runtime;
using LitJson;
using UnityEngine.StandIn;

namespace Amazon.Lambda
{
    public class AmazonLambdaClient
    {
        static readonly Dictionary<string, Func<InvokeRequest, InvokeResponse>> handlers = new Dictionary<string, Func<InvokeRequest, InvokeResponse>>();

        /// <summary>A reset engine is a fresh process: no function is registered.</summary>
        static AmazonLambdaClient()
        {
            Engine.Resetting += ClearHandlers;
        }

        public AmazonLambdaClient(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        /// <summary>Sets the function behind the name (an ARN or a function name, as the game passes it).</summary>
        public static void RegisterHandler(string functionName, Func<InvokeRequest, InvokeResponse> handler)
        {
            handlers[functionName] = handler;
        }

        public static void ClearHandlers()
        {
            handlers.Clear();
        }

        /// <summary>Runs the function and answers the callback on a later frame, as the SDK does.</summary>
        public void InvokeAsync(InvokeRequest request, AmazonServiceCallback<InvokeRequest, InvokeResponse> callback, AsyncOptions options = null)
        {
            InvokeResponse response;
            Func<InvokeRequest, InvokeResponse> handler;
            if (request.FunctionName == null || !handlers.TryGetValue(request.FunctionName, out handler))
            {
                response = ErrorResponse("ResourceNotFoundException", "Function not found: " + request.FunctionName);
            }
            else
            {
                try
                {
                    response = handler(request);
                }
                catch (Exception e)
                {
                    response = ErrorResponse(e.GetType().Name, e.Message);
                }
            }
            StandIns.NextFrame.Run(() => callback(new AmazonServiceResult<InvokeRequest, InvokeResponse>(request, response, null)));
        }

        static InvokeResponse ErrorResponse(string errorType, string errorMessage)
        {
            var error = new JsonData();
            error["errorType"] = errorType;
            error["errorMessage"] = errorMessage;
            return new InvokeResponse
            {
                FunctionError = "Unhandled",
                Payload = new MemoryStream(Encoding.UTF8.GetBytes(error.ToJson())),
            };
        }
    }
}

namespace Amazon.Lambda.Model
{
    public class InvokeRequest
    {
        public string FunctionName { get; set; }
        /// <summary>The JSON the function receives.</summary>
        public string Payload { get; set; }
    }

    public class InvokeResponse
    {
        /// <summary>The JSON the function answered.</summary>
        public MemoryStream Payload { get; set; }
        /// <summary>Null on success; "Handled" or "Unhandled" when the function failed.</summary>
        public string FunctionError { get; set; }
    }
}
