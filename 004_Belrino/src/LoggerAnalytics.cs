/*
 * Sends warning, error, exception and assert logs to the analytics dispatcher as one
 * AnalyticsLogData record each, fired instantly. Other log types are dropped. The callstack is cut
 * into 200-character pieces spread over numbered stack trace fields. For iOS crash reports, the
 * message is used as the callstack.
 */
using Belrino.Mahjong.AnalyticsDataDispatching;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino
{
    /// <summary>
    /// Logs logInfo to AnalyticsDataDispatcher
    /// </summary>
    public class LoggerAnalytics : ILogger
    {
        /// <summary>
        /// Dispatcher that receives every forwarded log record; it is set once in the constructor.
        /// </summary>
        private readonly AnalyticsDataDispatcher analytics;


        public LoggerAnalytics(AnalyticsDataDispatcher analytics)
        {
            // A null dispatcher fails here instead of on the first forwarded log.
            Assert.IsTrue(analytics != null, "analytics != null");
            this.analytics = analytics;
        }

        public void Log(LogInfo logInfo)
        {
            if (
                logInfo.Type == LogType.Error ||
                logInfo.Type == LogType.Exception ||
                logInfo.Type == LogType.Assert ||
                logInfo.Type == LogType.Warning
            )
            {
                AnalyticsLogData logData = new AnalyticsLogData();
                logData.LogType = logInfo.Type.ToString();
                logData.LogCode = logInfo.LogCode.ToString();
                logData.LogMessage = logInfo.Message;
                logData.LogDetails = logInfo.Details;
                logData.LogPosition = logInfo.Position;
                // For iOS crash reports, the message text stands in for the callstack, so the
                // report is split into the stack trace fields as well.
                string callstack = logInfo.LogCode == Logger.LogCode.IOSCrashReport ?
                    logInfo.Message : logInfo.GetFormattedCallstack();
                // Longer callstacks are chunked: a 450-character callstack gives pieces at offsets
                // 0 (200), 200 (200) and 400 (50, marked last), filling fields 1 to 3. If the loop
                // runs out of fields before a piece is marked last, the rest of the text is not
                // sent.
                if (callstack.Length > 200)
                {
                    for (int i = 0; i < AnalyticsLogData.MaxStackTraceFields; i++)
                    {
                        int idx = i * 200;
                        bool isLast = idx + 200 > callstack.Length;
                        int sublen = isLast ? callstack.Length - idx : 200;
                        string thisStackTrace = callstack.Substring(idx, sublen);
                        switch (i)
                        {
                            case 0: logData.LogStackTrace1 = thisStackTrace; break;
                            case 1: logData.LogStackTrace2 = thisStackTrace; break;
                            case 2: logData.LogStackTrace3 = thisStackTrace; break;
                            case 3: logData.LogStackTrace4 = thisStackTrace; break;
                            case 4: logData.LogStackTrace5 = thisStackTrace; break;
                            case 5: logData.LogStackTrace6 = thisStackTrace; break;
                            case 6: logData.LogStackTrace7 = thisStackTrace; break;
                            case 7: logData.LogStackTrace8 = thisStackTrace; break;
                            case 8: logData.LogStackTrace9 = thisStackTrace; break;
                            case 9: logData.LogStackTrace10 = thisStackTrace; break;
                        }
                        if (isLast)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // A callstack of 200 characters or fewer fits whole in the first field.
                    logData.LogStackTrace1 = callstack;
                }
                // Instant mode is requested so the log record is not left waiting in a batch.
                analytics.FireLog(logData, AnalyticsFireMode.Instant);
            }
        }
    }
}
