using System;
using UnityEngine;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Helper class for listening to AnimationEvents of clouds.
    /// </summary>
    public class CloudAnimationEventListener : MonoBehaviour
    {
        /// <summary>
        /// Sets the actions to execute.
        /// </summary>
        public void Init(Action onIn, Action onOut)
        {
            inEvent = onIn;
            outEvent = onOut;
        }

        /// <summary>
        /// Callback for the end of the clouds moving in.
        /// </summary>
        public void OnCloudsMovedIn()
        {
            inEvent();
        }

        /// <summary>
        /// Callback for the end of the clouds moving out.
        /// </summary>
        public void OnCloudsMovedOut()
        {
            outEvent();
        }

        /// <summary>
        /// Action to execute, after the clouds moved in.
        /// </summary>
        private Action inEvent;

        /// <summary>
        /// Action to execute, after the clouds moved out.
        /// </summary>
        private Action outEvent;
    }
}
