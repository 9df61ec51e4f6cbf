// Stand-in for Opencoding's in-game debug console (Opencoding.Console.DebugConsole): only its visibility and settings
// are held; there is no console window.
using System;
using UnityEngine;

namespace Opencoding.Console
{
    public class DebugConsole : MonoBehaviour
    {
        [SerializeField]
        DebugConsoleSettings settings = new DebugConsoleSettings();

        public static bool IsVisible { get; set; }

        public DebugConsoleSettings Settings { get { return settings; } }
    }

    [Serializable]
    public class DebugConsoleSettings
    {
        /// <summary>True removes the console from release builds.</summary>
        public bool OnlyInDevBuilds = true;
    }
}
