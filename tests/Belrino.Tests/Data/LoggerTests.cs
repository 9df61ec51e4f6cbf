/*
 * Checks how the static Logger passes entries to the loggers added with Logger.AddLogger. After
 * Logger.Start, a RecordingLogger stores every LogInfo it receives, and the tests read that list
 * back. One test expects both a Logger.Log call and plain Debug.LogError output to arrive, split
 * into code, type, message and details. The other expects a call from a worker thread to be held
 * until Logger.LogQueuedMessages runs on the test thread.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Belrino.Tests.Data
{
    [Collection("Engine")]
    public class LoggerTests
    {
        private class RecordingLogger : ILogger
        {
            public readonly List<LogInfo> Received = new List<LogInfo>();

            public void Log(LogInfo logInfo)
            {
                Received.Add(logInfo);
            }
        }

        [Fact]
        public void LogsReachTheLoggersSplitIntoCodeMessageAndDetails()
        {
            Logger.Start();
            var logger = new RecordingLogger();
            Logger.AddLogger(logger);

            Logger.Log(Logger.LogCode.ProgressSyncError, "Sync failed", "no server");
            Debug.LogError("plain [text]");

            // Reading only the last two entries keeps the checks independent of anything logged
            // before these two calls.
            var logged = logger.Received.Skip(logger.Received.Count - 2).ToList();
            Assert.Equal(Logger.LogCode.ProgressSyncError, logged[0].LogCode);
            Assert.Equal(LogType.Warning, logged[0].Type);
            Assert.Equal("Sync failed", logged[0].Message);
            Assert.Equal("no server", logged[0].Details);
            Assert.Equal(Logger.LogCode.None, logged[1].LogCode);
            Assert.Equal("plain [text]", logged[1].Message);
        }

        [Fact]
        public void LogsOfOtherThreadsWaitUntilTheQueueIsLogged()
        {
            Logger.Start();
            var logger = new RecordingLogger();
            Logger.AddLogger(logger);
            int before = logger.Received.Count;

            var worker = new Thread(() => Logger.Log(Logger.LogCode.AWSNetworkProblem, "offline", string.Empty));
            worker.Start();
            worker.Join();

            Assert.Equal(before, logger.Received.Count);
            Assert.True(Logger.LogQueuedMessages(), "Logger.LogQueuedMessages()");
            Assert.Equal("offline", logger.Received.Last().Message);
        }
    }
}
