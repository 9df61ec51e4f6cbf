/*
 * Handles a button that toggles the debug console, and does so only in debug builds. Awake asserts
 * both serialized references. If the console's settings limit it to dev builds and this is a
 * release build, Awake destroys the console and this button's root. Otherwise it activates the
 * console's GameObject.
 */
using Opencoding.Console;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class DebugConsoleButton : MonoBehaviour
    {
        [SerializeField]
        private DebugConsole debugConsole;

        [SerializeField]
        private GameObject ownRoot;

        public void OnDebugConsoleButtonTriggered()
        {
            // In a release build the button does nothing, even when Awake kept the console because
            // OnlyInDevBuilds was off.
            if (Debug.isDebugBuild)
            {
                DebugConsole.IsVisible = !DebugConsole.IsVisible;
            }
        }

        private void Awake()
        {
            
            Assert.IsTrue(debugConsole != null, "debugConsole != null");
            Assert.IsTrue(ownRoot != null, "ownRoot != null");


            if (debugConsole.Settings.OnlyInDevBuilds && !Debug.isDebugBuild)
            {
                Destroy(debugConsole.gameObject);
                Destroy(ownRoot);
            }
            else
            {
                debugConsole.gameObject.SetActive(true); //this object must be activated!
            }
        }
    }
}
