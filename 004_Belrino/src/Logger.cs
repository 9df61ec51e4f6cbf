using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using WDebug = UnityEngine.Debug;
using Assert = UnityEngine.Assertions.Assert;

namespace Belrino
{
    /// <summary>
    /// Convenience class to use logger flexibly in any thread. It will store listeners/loggers in static list and inform them about any following log after they have been registered as listener.
    /// From the very beginning (from the very declaration of this class)
    /// it will store the messages in an internal list. This way when you register a logger after a while, they will be informed about the past logs accordingly.
    /// The log messages are queue internally. You must call logger.LogQueuedMessages() in an Update/Tick call to see the logs accordingly.
    /// Problem: Editor console timestamp is fake. It puts the same timestamp to every log lines most of the time (may be 2/3 seconds difference). So 
    /// we cannot rely on the timestamps to see the log history, it will not show the history in proper order. But it does not fell us into troubled as well.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// How many messages to keep internally at most.
        /// </summary>
        private const int MaxMessagesToKeep = 100;

        /// <summary>
        /// Observer list containing all the listener/loggers.
        /// </summary>
        private static List<ILogger> Loggers = new List<ILogger>();

        /// <summary>
        /// Store all messages up to 100. 
        /// You may register any Logger long after the program has started. It will inform the item about all those messages.
        /// </summary>
        private static readonly LinkedList<LogInfo> messageHistory = new LinkedList<LogInfo>();

        /// <summary>
        /// Queued Messages which haven't been logged yet. This is useful because of any multi-threaded log message call from asynchronous call back function
        /// is possible.
        /// </summary>
        private static readonly List<LogInfo> queuedMessages = new List<LogInfo>();

        /// <summary>
        /// Guards only queuedMessages; the Loggers list uses its own lock in AddLogger.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// Enable to ignore warnings, even if they are logged.
        /// </summary>
        public static bool IgnoreWarnings { get; set; }

        /// <summary>
        /// While set, main-thread Unity logs raised by a logger during the history replay are not
        /// added to the history, so the list is not changed while it is being enumerated.
        /// </summary>
        private static bool isAddingLogger = false;

        public enum LogCode
        {
            None = 0,

            SystemLowMemoryWarning,
            GameParametersNotValid,
            WorldsNotValid,
            WorldBundleCannotBeLoaded,
            AssetBundleDownloadFail,
            GameConfigLinkNotValid,
            OfferConfigNotValid,
            OfferProductNotFound,
            ProgressSyncError,
            ProgressFromServerInvalid,
            ProgressCollectablesCannotBeUpdated,
            ConsumableTypeUnknown,
            ConsumableProcessingError,
            TimeSettingDiscrepancy,
            AssetBundleDecryptionError,
            GameViewLoadingError,
            AudioNotAssigned,
            AdIdNotFetchable,
            FirebaseDependenciesMissing,
            GiftProductNull,
            ThemeSpriteNotDefined,
            ThemeTextureNotDefined,
            ThemeColorNotDefined,
            SettingNotImplemented,
            SettingCannotBeLoaded,
            TranslationMissing,
            IAPInitialisationFailed,
            IAPPurchaseEventNotReturning,
            BillingDisabled,
            LevelMapInitialisationError,
            WWWLoadSpriteError,
            FbApiMissingKey,
            FbApiError,
            FbCouldNotLoadProfilePicture,
            FbCouldNotLoadFriends,
            FbCouldNotLoadScores,
            FBConnectionError,
            FBInvalidOrExpiredError,
            FBAppRequestError,
            FBAppRequestReceivedError,
            FbNotLoggedInAtLoginSuccess,
            AWSLambdaError,
            AWSLambdaClientHandledError,
            AWSLambdaUnhandledError,
            AWSLambdaValidationError,
            AWSLambdaException,
            AWSTimedOutError,
            AWSBaseStreamNullException,
            AWSLoggerTypeNullException,
            AWSConnectFailureWebException,
            AWSCredentialsLoadingError,
            AWSCredentialsCannotChange,
            AWSSimpleNotificationFailedToRegister,
            AWSNetworkProblem,
            AWSSignatureError,
            AWSS3ListObjectsException,
            AdMobFailedToLoadInterstitial,
            AdMobFailedToLoadRewardedVideo,
            SerializationError,
            InvalidSpinRewardProduct,
            InvalidDifficultyTweaking,
            InvalidAndroidStore,
            NegativeDeltaTime,
            AFConversionDataError,
            AFConnectionError,
            DurationZeroOrLessError,
            ConfigurationLoadError,
            NonMainThread,
            IOSCrashReport,
            InvalidBoardConfiguration_OverlappingTiles,
            GameModelNoMoveAfterShuffle,
            PopupManagerDisabled,
            TileSetEventInvalidCachedLevel,
            TileSetIDOutOfBounds,
            TileSetEventNoLevelFoundForWinChance,
			TileSetError,
        }

        public struct LogConfig
        {
            public LogType logType;
        }

        /// <summary>
        /// Codes not listed here fall back to Error severity in Log and LogThreadDiscrepancy.
        /// </summary>
        static Dictionary<LogCode, LogConfig> logConfigs = new Dictionary<LogCode, LogConfig>
        {
            {LogCode.SystemLowMemoryWarning, new LogConfig {logType = LogType.Warning}},
            {LogCode.AWSSimpleNotificationFailedToRegister, new LogConfig {logType = LogType.Warning}},
            {LogCode.AWSBaseStreamNullException, new LogConfig {logType = LogType.Warning}},
            {LogCode.AWSLoggerTypeNullException, new LogConfig {logType = LogType.Warning}},
            {LogCode.AWSNetworkProblem, new LogConfig {logType = LogType.Warning}},
            {LogCode.AWSConnectFailureWebException, new LogConfig {logType = LogType.Warning}},
            {LogCode.ConsumableTypeUnknown, new LogConfig {logType = LogType.Warning}},
            {LogCode.BillingDisabled, new LogConfig {logType = LogType.Warning}},
            {LogCode.FBConnectionError, new LogConfig {logType = LogType.Warning}},
            {LogCode.FBInvalidOrExpiredError, new LogConfig {logType = LogType.Warning}},
            {LogCode.AFConnectionError, new LogConfig {logType = LogType.Warning}},
            {LogCode.AWSLambdaError, new LogConfig {logType = LogType.Warning}},
            {LogCode.AWSLambdaClientHandledError, new LogConfig {logType = LogType.Warning}},
            {LogCode.AWSLambdaValidationError, new LogConfig {logType = LogType.Warning}},
            {LogCode.AWSTimedOutError, new LogConfig {logType = LogType.Warning}},
            {LogCode.AWSSignatureError, new LogConfig {logType = LogType.Warning}},
            {LogCode.WWWLoadSpriteError, new LogConfig {logType = LogType.Warning}},
            {LogCode.ProgressSyncError, new LogConfig {logType = LogType.Warning}},
            {LogCode.FBAppRequestReceivedError, new LogConfig {logType = LogType.Warning}},
            {LogCode.InvalidDifficultyTweaking, new LogConfig {logType = LogType.Warning}},
            {LogCode.FbNotLoggedInAtLoginSuccess, new LogConfig {logType = LogType.Warning}},
            {LogCode.AdIdNotFetchable, new LogConfig {logType = LogType.Warning}},
            {LogCode.FirebaseDependenciesMissing, new LogConfig {logType = LogType.Warning}},
            {LogCode.TimeSettingDiscrepancy, new LogConfig {logType = LogType.Warning}},
            {LogCode.AdMobFailedToLoadInterstitial, new LogConfig {logType = LogType.Warning}},
            {LogCode.AdMobFailedToLoadRewardedVideo, new LogConfig {logType = LogType.Warning}},
        };

        static Logger()
        {
            // Every Debug.Log call from any thread reaches UnityLog, including the output of Log()
            // below.
            Application.logMessageReceived += UnityLog;
        }

        /// <summary>
        /// Log a thread discrepancy. This is useful for LoggerTest.
        /// </summary>
        public static void LogThreadDiscrepancy(string stack)
        {
            // This message is queued directly instead of going through Debug, so it is delivered
            // only when LogQueuedMessages runs.
            var config = logConfigs.ContainsKey(LogCode.NonMainThread) ? logConfigs[LogCode.NonMainThread] : new LogConfig {logType = LogType.Error};

            // create the log message using given data and format
            var message = string.Format(
                "[logCode:{0}]:[logMessage:{1}]:[logDetails:{2}]",
                LogCode.NonMainThread, "Thread discrepancy detected",
                stack);

            // adding message to queque
            var logInfo = new LogInfo(message, stack, config.logType, false);
            AddMessageToQueue(logInfo);
        }

        /// <summary>
        /// Log any message with some particular log code. The identifier must be unique. We suggest not to reuse identifier as it will be
        /// difficult to trace the message back.
        /// </summary>
        public static void Log(LogCode identifier, string message = "", string details = "")
        {
            var config = logConfigs.ContainsKey(identifier) ? logConfigs[identifier] : new LogConfig {logType = LogType.Error};

            // create the log message using given data and format
            var logMessage = string.Format("[logCode:{0}]:[logMessage:{1}]:[logDetails:{2}]", identifier, message, details);

            // Log does not notify the loggers itself; the Debug call here comes back through
            // UnityLog.
            switch (config.logType)
            {
                case LogType.Log:
                    WDebug.Log(logMessage);
                    break;
                case LogType.Warning:
                    WDebug.LogWarning(logMessage);
                    break;
                case LogType.Error:
                    WDebug.LogError(logMessage);
                    break;
                // Exception severity wraps the text in an Exception, so Unity reports it with an
                // exception entry.
                case LogType.Exception:
                    WDebug.LogException(new Exception(logMessage));
                    break;
                case LogType.Assert:
                    WDebug.LogAssertion(logMessage);
                    break;
                // Any other LogType is dropped silently.
                default:
                    break;
            }
        }
		
		

        /// <summary>
        /// The main thread, registered by Start().
        /// </summary>
        private static Thread mainThread;

        /// <summary>
        /// Registers the calling thread as the main thread. Must be called from the main thread before IsMainThread() is used.
        /// </summary>
        public static void Start()
        {
            // Must run before any Debug log, because UnityLog calls IsMainThread on every message.
            mainThread = Thread.CurrentThread;
        }

        /// <summary>
        /// Checks whether the calling thread is the main thread registered by Start().
        /// </summary>
        public static bool IsMainThread()
        {
            Assert.IsTrue(mainThread != null, "mainThread != null");
            return mainThread == Thread.CurrentThread;
        }

        /// <summary>
        /// Add any object to listener list. It will also informing them about the past messages as well.
        /// </summary>
        public static void AddLogger(ILogger logger)
        {
            lock (Loggers)
            {
                // Adding the same logger twice is a precondition failure, not a no-op.
                Assert.IsFalse(Loggers.Contains(logger), "Loggers.Contains(logger)");
                isAddingLogger = true;
                // The new logger first gets up to 100 past main-thread messages in order; queued
                // messages that have not been flushed are not replayed to it.
                foreach (var loginfo in messageHistory)
                    logger.Log(loginfo);
                Loggers.Add(logger);
                isAddingLogger = false;
            }
        }

        /// <summary>
        /// Log the queued messages to all the loggers added via "AddLogger" function
        /// </summary>
        public static bool LogQueuedMessages()
        {
            // Must be called on the main thread, for example once per frame; a return of true
            // means at least one message was delivered.
            Assert.IsTrue(IsMainThread(), "IsMainThread()");
            lock (locker)
            {
                if (queuedMessages.Count == 0)
                {
                    return false;
                }
                // Each logger receives the whole queue in turn, so message order is kept per
                // logger but not across loggers.
                foreach (var logger in Loggers)
                    foreach (var loginfo in queuedMessages)
                        logger.Log(loginfo);
                queuedMessages.Clear();
                return true;
            }
        }

        /// <summary>
        /// Add any message to the queue
        /// </summary>
        private static void AddMessageToQueue(LogInfo LogInfo)
        {
            lock (locker)
                queuedMessages.Add(LogInfo);
        }


        #region "private part"
        /// <summary>
        /// Log all kind of unity message from this function. We will assign "UnityLog" to the Application.LogMessage handler. This way we get
        /// all the logs from Debug.Log like methods.
        /// </summary>
        private static void UnityLog(string unityMessage, string unityCallStack, LogType logType)
        {
            // Ignored warnings are dropped before both the history and the queue, so loggers added
            // later never see them.
            if (logType == LogType.Warning && IgnoreWarnings)
            {
                return;
            }

            if (IsMainThread())
            {
                try
                {
                    // Only main-thread messages go into the history; queued ones from other
                    // threads are never replayed.
                    LogInfo logInfo = new LogInfo(unityMessage, unityCallStack, logType, true);
                    if (!isAddingLogger)
                    {
                        messageHistory.AddLast(logInfo);
                        TrimOldMessages();
                    }
                    //remove null-references from logger list, so they don't break anything!
                    Loggers.RemoveAll(l => l == null);
                    Loggers.ForEach(delegate(ILogger l)
                        {
                            l.Log(logInfo);
                        });
                }
                catch (Exception e)
                {
                    // If a logger throws, every logger receives a separate exception entry, and
                    // the original message is still in the history.
                    LogInfo exceptionLogInfo = new LogInfo("Exception in Logger.UnityLog: " + e, string.Empty, LogType.Exception, true);
                    Loggers.ForEach(delegate(ILogger l)
                        {
                            l.Log(exceptionLogInfo);
                        });
                }
            }
            else
            {
                // Off the main thread, messages are only queued; loggers see them at the next
                // LogQueuedMessages call.
                LogInfo logInfo = new LogInfo(unityMessage, unityCallStack, logType, false);
                AddMessageToQueue(logInfo);
            }
        }

        /// <summary>
        /// Trim the old messages if we have exceeded maximum number of allowable message logs.
        /// </summary>
        private static void TrimOldMessages()
        {
            // Drops the oldest entries first, so the history holds the latest 100 messages.
            while (messageHistory.Count > MaxMessagesToKeep)
                messageHistory.RemoveFirst();
        }
        #endregion
    }

}
