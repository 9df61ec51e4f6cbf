/*
 * Event payload describing a social account error: its login type, message and error type.
 */
using System;

namespace Belrino.Mahjong
{
    public class SocialAccountErrorEventArgs : EventArgs
    {
        public ThirdPartyLoginTypes ThirdPartyLoginType { get; set; }

        public string ErrorMessage { get; set; }

        public string ErrorType { get; set; }
    }
}
