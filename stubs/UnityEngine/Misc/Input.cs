// Stand-in for UnityEngine.Input / Touch / KeyCode: nothing is pressed unless the player or a test says so.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        /// <summary>Keys that count as pressed down in the current frame (cleared by whoever sets them).</summary>
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) { return KeysDown.Contains(key); }
    }
}
