/*
 * Collects log entries as JSON, holds them in a locked queue and sends each one to a remote
 * function from Update once credentials are ready and the network is reachable. Exceptions are
 * turned into nested message and stack trace objects before queueing. Entries whose message
 * contains a listed phrase are dropped. Unsent entries are written to player preferences on
 * destroy and reloaded in Awake. Calls that fail for a lost connection or unready credentials are
 * queued again on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using LitJson;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class OnlineLogger : MonoBehaviour
    {
        /// <summary>
        /// Static, so every instance of the component shares one lock, guarding the queue between
        /// EnqueueLog callers and the Update drain.
        /// </summary>
        private static readonly object locker = new object();
        /// <summary>
        /// Filled as type, message, then the entry's JSON, so a result line reads "OnlineLogger
        /// result: ..." with the entry on the next line.
        /// </summary>
        private const string DebugLogFormat = "OnlineLogger {0}: {1}\nOf parameters: {2}";

        /// <summary>
        /// Player-preferences key under which the unsent queue is kept between runs as one JSON
        /// array string.
        /// </summary>
        private const string CachedLogsKey = "CachedLogs";

        [SerializeField]
        private NetworkReachabilityChecker reachabilityChecker;

        [SerializeField]
        private AWSCognitoCredentials credentials;

        [SerializeField]
        private AWSCognitoLambda lambda;

        [SerializeField]
        private MainThreadDispatcher mainThreadDispatcher;

        /// <summary>
        /// Holds the raw log objects; the wrapper sent to the remote function is built only when an
        /// entry is dequeued.
        /// </summary>
        private readonly Queue<JsonData> queue = new Queue<JsonData>();

        /// <summary>
        /// Recurses through InnerException, so an exception with one inner exception becomes an
        /// object whose innerException is a second object whose innerException is null.
        /// </summary>
        public static JsonData ConvertExceptionToJsonData([CanBeNull] Exception e)
        {
            if (e == null)
            {
                return null;
            }

            return
                new JsonData
                {
                    ["message"] = e.Message,
                    ["stackTrace"] = e.StackTrace,
                    ["innerException"] = ConvertExceptionToJsonData(e.InnerException)
                };
        }

        /// <summary>
        /// A null exception converts to null, which the overload below then ignores.
        /// </summary>
        public void EnqueueLog([CanBeNull] Exception e)
        {
            EnqueueLog(ConvertExceptionToJsonData(e));
        }

        public void EnqueueLog([CanBeNull] JsonData log)
        {
            if (log == null)
            {
                return;
            }

            if (CheckDoNotLog(log))
            {
                return;
            }

            lock (locker)
            {
                queue.Enqueue(log);
            }
        }

        /// <summary>
        /// Ignores log with message containing the sub-string.
        /// </summary>
        private bool CheckDoNotLog(JsonData log)
        {
            // The exception's message, when present, replaces the top-level message, so only one
            // of the two is checked. With neither, the empty text matches nothing. ToJson
            // serialises the value, so a string message is checked in its quoted, escaped JSON
            // form.
            var jsonDataText = string.Empty;
            if (log.ContainsKey("message") && log["message"] != null)
            {
                jsonDataText =
                log["message"].ToJson();
            }

            if (log.ContainsKey("exception") && log["exception"] != null && log["exception"]["message"] != null)
            {
                jsonDataText =
                log["exception"]["message"].ToJson();
            }

            string[] PayLoadRepeatedErrors = new[]
            {
                "Argument cannot be null. Parameter name: baseStream"
            };
            // This is a plain substring match against each listed phrase; any hit means the entry
            // is never queued.
            return PayLoadRepeatedErrors.Any(jsonDataText.Contains);
        }

        private void Update()
        {
            lock (locker)
            {
                // The readiness check is skipped when nothing is waiting. When it fails, every
                // entry stays queued for a later frame.
                if (queue.Count > 0)
                {
                    if (!credentials.CredentialsReady
                        || reachabilityChecker.LastState == NetworkReachability.NotReachable)
                    {
                        return;
                    }
                }

                // All pending entries go out in the same frame, each as its own asynchronous call.
                // The callbacks get the unwrapped entry, so a retry requeues it as it was and not
                // inside another wrapper.
                while (queue.Count > 0)
                {
                    var log = queue.Dequeue();
                    var parameters =
                        new JsonData
                        {
                            ["log"] = log
                        };
                    lambda.OnlineLoggerAsync(
                        parameters,
                        result => OnOnlineLoggerResult(result, log),
                        error => OnOnlineLoggerError(error, log),
                        exception => OnOnlineLoggerException(exception, log));
                }
            }
        }

        private void Awake()
        {
            Assert.IsTrue(reachabilityChecker != null, "reachabilityChecker != null");
            Assert.IsTrue(credentials != null, "credentials != null");
            Assert.IsTrue(lambda != null, "lambda != null");
            Assert.IsTrue(mainThreadDispatcher != null, "mainThreadDispatcher != null");
            // Loading here runs before the first Update, so entries saved by a previous run are in
            // the queue before any draining starts.
            TryToLoadLogs();
        }

        private void OnDestroy()
        {
            // Whatever has not been handed to the remote function by now is persisted.
            TryToSaveLogs();
        }

        private void TryToLoadLogs()
        {
            try
            {
                if (PlayerPrefs.HasKey(CachedLogsKey))
                {
                    // Expects the array form written by TryToSaveLogs. A malformed string throws
                    // and is only logged, and the key is then left in place because the delete
                    // below is skipped.
                    var logs = JsonMapper.ToObject<JsonData[]>(PlayerPrefs.GetString(CachedLogsKey));
                    for (var i = 0; i < logs.Length; i++)
                    {
                        queue.Enqueue(logs[i]);
                    }

                    // Deleting after loading keeps the same entries from being loaded a second
                    // time.
                    PlayerPrefs.DeleteKey(CachedLogsKey);
                }
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        private void TryToSaveLogs()
        {
            try
            {
                if (queue.Count > 0)
                {
                    // Saves only what is still unsent, each log written by itself (the mapper drops the
                    // commas between loaded and new entries); an empty queue clears the key so stale
                    // entries are not reloaded.
                    PlayerPrefs.SetString(CachedLogsKey, "[" + string.Join(",", queue.Select(log => log.ToJson()).ToArray()) + "]");
                }
                else
                {
                    PlayerPrefs.DeleteKey(CachedLogsKey);
                }
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        private void OnOnlineLoggerResult(JsonData result, JsonData parameters)
        {
            PrintDebugLog("result", result.ToJson(), parameters);
        }

        private void OnOnlineLoggerError(JsonData error, JsonData parameters)
        {
            PrintDebugLog("error", error.ToJson(), parameters);
            // Only this exact error type is retried; any other error drops the entry after it is
            // printed. The requeue goes through the dispatcher and EnqueueLog again, so the entry
            // is filtered again and waits for the next ready Update.
            if (string.Equals(error["errorType"].ToString(), "no Internet Connection Error"))
            {
                mainThreadDispatcher.Enqueue(
                    () =>
                    {
                        EnqueueLog(parameters);
                    });
            }
        }

        private void OnOnlineLoggerException(Exception exception, JsonData parameters)
        {
            PrintDebugLog("exception", exception.ToString(), parameters);
            // The exception text must match exactly; any other exception is only printed and the
            // entry is not sent again.
            if (string.Equals(exception.Message, "Credentials not ready"))
            {
                mainThreadDispatcher.Enqueue(
                    () =>
                    {
                        EnqueueLog(parameters);
                    });
            }
        }

        private void PrintDebugLog(string type, string message, JsonData parameters)
        {
            Debug.Log(
                string.Format(DebugLogFormat, type, message, parameters.ToJson()));
        }
    }
}
