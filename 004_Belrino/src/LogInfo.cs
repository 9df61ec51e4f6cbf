using System;
using System.Linq;
using UnityEngine;

namespace Belrino
{
    /// <summary>
    /// One log message as the loggers receive it. Messages written by Logger.Log carry the form
    /// "[logCode:X]:[logMessage:Y]:[logDetails:Z]" and are split into LogCode, Message and
    /// Details; any other message keeps LogCode None and its whole text as Message.
    /// </summary>
    public class LogInfo
    {
        private const string CodePrefix = "[logCode:";
        private const string MessagePrefix = "]:[logMessage:";
        private const string DetailsPrefix = "]:[logDetails:";

        private readonly string stack;

        public LogInfo(string message, string stack, LogType type, bool mainThread)
        {
            this.stack = stack ?? string.Empty;
            Type = type;
            Message = message ?? string.Empty;
            Details = string.Empty;
            LogCode = Logger.LogCode.None;

            int messageStart = Message.IndexOf(MessagePrefix, StringComparison.Ordinal);
            int detailsStart = Message.LastIndexOf(DetailsPrefix, StringComparison.Ordinal);
            if (Message.StartsWith(CodePrefix, StringComparison.Ordinal) && messageStart > 0 && detailsStart >= messageStart && Message.EndsWith("]", StringComparison.Ordinal))
            {
                Logger.LogCode code;
                if (Enum.TryParse(Message.Substring(CodePrefix.Length, messageStart - CodePrefix.Length), out code))
                {
                    LogCode = code;
                }

                int detailsTextStart = detailsStart + DetailsPrefix.Length;
                Details = Message.Substring(detailsTextStart, Message.Length - 1 - detailsTextStart);
                int messageTextStart = messageStart + MessagePrefix.Length;
                Message = Message.Substring(messageTextStart, detailsStart - messageTextStart);
            }

            // The first frame outside the logging classes is where the message was written.
            Position = StackLines.FirstOrDefault(l => !l.StartsWith("Belrino.Logger", StringComparison.Ordinal) &&
                                                     !l.StartsWith("UnityEngine.Debug", StringComparison.Ordinal)) ?? string.Empty;
        }

        public LogType Type { get; private set; }

        public Logger.LogCode LogCode { get; private set; }

        public string Message { get; private set; }

        public string Details { get; private set; }

        public string Position { get; private set; }

        private string[] StackLines
        {
            get
            {
                return stack.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(l => l.Trim())
                    .Where(l => l.Length > 0)
                    .ToArray();
            }
        }

        /// <summary>
        /// The callstack on one line, frames separated by " | ".
        /// </summary>
        public string GetFormattedCallstack()
        {
            return string.Join(" | ", StackLines);
        }
    }
}
