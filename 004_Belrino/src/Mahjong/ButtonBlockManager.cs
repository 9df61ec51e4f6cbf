using System;
using System.Collections;
using System.Collections.Generic;

using Belrino.UI;

using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Belrino.Mahjong
{
    /// <summary>
    /// Holds references to all listeners of any button click in project
    /// it is needed because the button can be pressed two times on touch
    /// when it is long pressed
    /// </summary>
    public class ButtonBlockManager : MonoBehaviour
    {
        /// <summary>
        /// Number of frames that buttons stay blocked after a non-persistent block or after
        /// UnBlockButtons.
        /// </summary>
        private static readonly int blockedFrameAmount = 2;

        /// <summary>
        /// All state is static and shared by every caller, although blocking and unblocking run
        /// coroutines on this component's instance.
        /// </summary>
        private static bool IsInteracting;
        /// <summary>
        /// True while an UnBlockButtons countdown is running. It keeps a later keepBlocked request
        /// from cancelling that countdown.
        /// </summary>
        private static bool IsUnblocking;
        public static event EventHandler ButtonInteractingStarted;
        public static event EventHandler ButtonInteractingEnded;

        public static bool ButtonsBlocked { get; private set; }

        public static ButtonTag ExcludeTag
        {
            get;
            private set;
        }

        public static bool IsUserInteracting { get { return IsInteracting; } }

        /// <summary>
        /// Yields twice, so ButtonsBlocked clears on the second frame after the call. A tap
        /// repeated within that window is ignored.
        /// </summary>
        private static IEnumerator UnlockButtons()
        {
            int counter = 0;
            while (counter < blockedFrameAmount)
            {
                counter++;
                yield return null;
            }

            ButtonsBlocked = false;
            IsUnblocking = false;
        }

        /// <summary>
        /// Inform about interacting state.
        /// Invokes <see cref="ButtonInteractingStarted"/> or 
        /// <see cref="ButtonInteractingEnded"/> depending on parameter.
        /// </summary>
        /// <param name="interacting">True if interaction starts, false if ended.</param>
        public void MarkButtonInteraction(bool interacting)
        {
            // Only the event that matches the new state is raised. Calling this twice with the
            // same value raises that event twice.
            IsInteracting = interacting;
            if (ButtonInteractingStarted != null && interacting)
            {
                ButtonInteractingStarted(this, EventArgs.Empty);
            }

            if (ButtonInteractingEnded != null && !interacting)
            {
                ButtonInteractingEnded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Blocks buttons.
        /// </summary>
        /// <param name="keepBlocked"> true to block infinitely until UnBlockButtons is called, false to get unblocked after certain amount of frames.</param>
        public void BlockButtons(bool keepBlocked = false, ButtonTag exclude = ButtonTag.None)
        {
            // A block that is already active is kept. The first non-None exclude tag stays until
            // UnBlockButtons clears it.
            if (ButtonsBlocked)
            {
                if (ExcludeTag == ButtonTag.None)
                {
                    ExcludeTag = exclude;
                }
                // Upgrades a timed block to a persistent one by cancelling its pending unlock. If
                // an explicit unblock is already counting down, that countdown wins.
                if (keepBlocked && !IsUnblocking)
                {
                    // disables previous unblocking coroutine
                    StopAllCoroutines();
                }
                return;
            }

            ExcludeTag = exclude;
            ButtonsBlocked = true;

            // StopAllCoroutines stops every coroutine on this component, not only the unlock
            // countdown.
            if (!keepBlocked)
            {
                StartCoroutine(UnlockButtons());
            }
            else
            {
                StopAllCoroutines();
            }
        }

        /// <summary>
        /// Unblocks all buttons after a certain amount of frames.
        /// </summary>
        public void UnBlockButtons()
        {
            // ExcludeTag clears immediately, while ButtonsBlocked stays true for
            // blockedFrameAmount more frames.
            IsUnblocking = true;
            ExcludeTag = ButtonTag.None;
            StartCoroutine(UnlockButtons());
        }
    }
}
