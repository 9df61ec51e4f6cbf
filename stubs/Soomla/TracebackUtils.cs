// Stand-in for the Soomla Traceback SDK's Soomla.Traceback.TracebackUtils: its debug log line.
using UnityEngine;

namespace Soomla.Traceback
{
    public static class TracebackUtils
    {
        public static void LogDebug(string tag, string message)
        {
            Debug.Log(tag + " " + message);
        }
    }
}
