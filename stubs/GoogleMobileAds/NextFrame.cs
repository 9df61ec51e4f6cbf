// Stand-in helper, no vendor code: runs an outside service's answer on the next frame (used by the ad, billing, Facebook and AWS stand-ins).
using System;
using System.Collections;
using UnityEngine;

namespace StandIns
{
    /// <summary>A hidden runner created on demand; its coroutines wait one frame, then call the answer.</summary>
    internal sealed class NextFrame : MonoBehaviour
    {
        static NextFrame runner;

        public static void Run(Action answer)
        {
            if (runner == null)
            {
                var go = new GameObject("StandIns.NextFrame");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                runner = go.AddComponent<NextFrame>();
            }
            runner.StartCoroutine(Later(answer));
        }

        static IEnumerator Later(Action answer)
        {
            yield return null;
            answer();
        }
    }
}
