/*
 * Shows an optional text bubble and an optional countdown to an expiration time, with one alpha
 * shared through its SpriteGroup. SetUpEvent stores the config, toggles the two objects and, if
 * the object is active, starts a loop that refreshes the countdown once a second. OnEnable
 * restarts that loop and OnDisable stops it, so the countdown only ticks while the object is
 * active. Once less than a second remains, the component applies an empty config, which hides both
 * parts.
 */
using CommandLibrary;
using UnityEngine;

namespace Belrino.Mahjong
{
    public class BottomUiEventContainer : MonoBehaviour
    {
        [SerializeField] private TMPro.TMP_Text timeText;
        [SerializeField] private TMPro.TMP_Text bubbleText;

        [SerializeField] private GameObject timeGo;
        [SerializeField] private GameObject bubbleGo;

        [SerializeField] private SpriteGroup spriteGroup;

        public struct EventConfig
        {
            public bool hasTime;
            public bool hasBubble;
            public string bubbleText;
            /// <summary>
            /// Compared against DateTime.UtcNow when computing the remaining time.
            /// </summary>
            public System.DateTime expiration;

            public static EventConfig Empty()
            {
                // All defaults: both flags are false, so applying it hides the bubble and the
                // timer.
                return new EventConfig();
            }
        }

        public float Alpha
        {
            get { return spriteGroup.Alpha; }
            set { spriteGroup.Alpha = value; }

        }

        /// <summary>
        /// Copies of the config values, read by the update loop and by OnEnable.
        /// </summary>
        System.DateTime expiration;
        bool hasTime = false;

        public void SetUpEvent(EventConfig config)
        {
            this.bubbleGo.SetActive(config.hasBubble);
            this.timeGo.SetActive(config.hasTime);

            this.bubbleText.text = config.bubbleText;
            this.hasTime = config.hasTime;
            this.expiration = config.expiration;
            // Stopping any running loop first keeps at most one update loop on this component.
            StopAllCoroutines();

            // Unity cannot start a coroutine on an inactive object; OnEnable starts the loop later
            // in that case.
            if (gameObject.activeInHierarchy)
            {
                CheckTime();
            }
        }

        void CheckTime()
        {
            if (hasTime)
            {
                CommandLibrary.CommandQueue queue = new CommandLibrary.CommandQueue();

                // The update runs, then waits one second, and repeats until StopAllCoroutines ends
                // it.
                queue.Enqueue(
                    CommandLibrary.Commands.RepeatForever(
                        CommandLibrary.Commands.Do(() => UpdateRemainingTime()),
                        CommandLibrary.Commands.WaitForSeconds(1)
                        )
                    );

                StartCoroutine(queue.WaitTillFinished());
            }
        }

        private void UpdateRemainingTime()
        {
            var remainingSeconds = (this.expiration - System.DateTime.UtcNow).TotalSeconds;
            this.timeText.text = TimeHelper.GenerateTimeString(string.Empty, this.expiration - System.DateTime.UtcNow, string.Empty, false);
            // The 1 is subtracted so the event clears once under one second remains: 0.6 s left
            // gives -0.4 and resets, while 1.2 s gives 0.2 and keeps counting.
            remainingSeconds = remainingSeconds-1;
            if (remainingSeconds < 0)
            {
                StopAllCoroutines();
                hasTime = false;
                // The reset hides both objects, and since hasTime is false, CheckTime starts no
                // new loop.
                this.SetUpEvent(EventConfig.Empty());
            }
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        private void OnEnable()
        {
            // Resumes the countdown from the stored hasTime and expiration.
            CheckTime();
        }

        private void Awake()
        {
            // Unity assertions only run in builds where assertions are enabled.
            UnityEngine.Assertions.Assert.IsTrue(timeText != null, "timeText != null");
            UnityEngine.Assertions.Assert.IsTrue(bubbleText != null, "bubbleText != null");

            UnityEngine.Assertions.Assert.IsTrue(timeGo != null, "timeGo != null");
            UnityEngine.Assertions.Assert.IsTrue(bubbleGo != null, "bubbleGo != null");

            UnityEngine.Assertions.Assert.IsTrue(spriteGroup != null, "spriteGroup != null");

            this.spriteGroup.UpdateList();
        }
    }
}
