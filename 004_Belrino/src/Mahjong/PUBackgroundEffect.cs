/*
 * Shows and hides a blurred background by switching a camera together with its blur effect, either
 * instantly or by animating the blur strength. Awake stores the blur size set in the inspector as
 * the target strength and then hides the background. Show and FadeIn expect it hidden, Hide
 * expects it shown. FadeOut animates the blur down to zero and then calls Hide from the same
 * command queue, and Reset cancels any running fade.
 */
using CommandLibrary;
using UnityEngine;
using UnityEngine.Assertions;
using UnityStandardAssets.ImageEffects;

namespace Belrino.Mahjong
{
    [RequireComponent(typeof(BlurOptimized))]
    [RequireComponent(typeof(Camera))]
    public class PUBackgroundEffect : MonoBehaviour
    {

        /// <summary>
        /// Blur component on this object; its blurSize is what the fades animate.
        /// </summary>
        private BlurOptimized imgEffect;
        private Camera cam;
        /// <summary>
        /// Target blur strength, read once in Awake before Hide sets the live value to zero.
        /// </summary>
        private float blurSize;

        public void Show()
        {
            Assert.IsFalse(cam.enabled, "PU Background allready enabled!");

            imgEffect.enabled = cam.enabled = true;
            imgEffect.blurSize = blurSize;
        }

        public void Hide()
        {
            Assert.IsTrue(cam.enabled, "PU Background allready disabled!");

            imgEffect.enabled = false;
            imgEffect.blurSize = 0;
            cam.enabled = false;
        }

        public void FadeIn(float duration = 1f, CommandEase ease = null)
        {
            Assert.IsFalse(cam.enabled, "PU Background allready enabled!");

            if (ease == null)
            {
                ease = Ease.OutSin();
            }

            imgEffect.enabled = true;
            cam.enabled = true;
            Fade(true, duration, ease);
        }

        /// <summary>
        /// Does not check the camera state itself; that check happens in Hide once the queued tween
        /// has finished.
        /// </summary>
        public void FadeOut(float duration = 1f, CommandEase ease = null)
        {
            if (ease == null)
            {
                ease = Ease.InSin();
            }

            Fade(false, duration, ease);
        }

        private void Fade(bool fadeIn, float duration, CommandEase ease)
        {
            var queue = new CommandQueue();
            // Wraps blurSize in a getter and setter so the tween command can read and write it
            // every step.
            var imgBlur = new Ref<float>(() => { return imgEffect.blurSize; }, (value) => { imgEffect.blurSize = value; });
            queue.Enqueue(
                Commands.ChangeTo(imgBlur, fadeIn ? blurSize : 0, duration, ease));

            // On fade-out the camera stays on until the blur reaches zero, so Hide runs only after
            // the tween.
            if (!fadeIn)
            {
                queue.Enqueue(
                    Commands.Do(() => { Hide(); }));
            }

            StartCoroutine(queue.WaitTillFinished(true));
        }

        void Awake()
        {
            cam = gameObject.GetComponent<Camera>();
            imgEffect = gameObject.GetComponent<BlurOptimized>();
            blurSize = imgEffect.blurSize;

            // Hide asserts that the camera is enabled, so it must be switched on first.
            cam.enabled = true;
            Hide();
        }

        /// <summary>
        /// Reset PU Background. Coroutines will be stopped and camera will be disabled.
        /// </summary>
        public void Reset()
        {
            if (gameObject.activeSelf)
            {
                StopAllCoroutines();

                if (cam.enabled)
                {
                    Hide();
                }
            }
        }
    }
}
