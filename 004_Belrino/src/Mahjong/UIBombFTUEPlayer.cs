/*
 * Loops a sprite animation on its Image, with each wait counted down in unscaled time, so it keeps
 * playing while the time scale is zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using System.Collections;

namespace Belrino.Mahjong
{
    [RequireComponent(typeof(Image))]
    public class UIBombFTUEPlayer : MonoBehaviour
    {
        [SerializeField]
        private Sprite[] animationSprites;

        [SerializeField]
        private float[] animationWaits;

        private Image image;

        /// <summary>
        /// Remaining wait in seconds, counted down by Update and polled by the coroutine.
        /// </summary>
        private float time;

        private void Awake()
        {
            image = GetComponent<Image>();
            Assert.IsTrue(image != null, "image != null");
            Assert.IsTrue(animationSprites != null, "animationSprites != null");
            Assert.IsTrue(animationWaits != null, "animationWaits != null");
            // Equal lengths are required because each wait pairs with a sprite index.
            Assert.IsTrue(animationSprites.Length == animationWaits.Length, "animationSprites.Length == animationWaits.Length");
            image.sprite = animationSprites[0];
        }

        private void Update()
        {
            time -= Time.unscaledDeltaTime;
        }

        private void OnEnable()
        {
            StartCoroutine(SpriteAnimation());
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        private IEnumerator SpriteAnimation()
        {
            image.sprite = animationSprites[0];
            int i = 0;
            // waits[k] holds sprite k+1. With three sprites, sprite 1 shows for waits[0] and
            // sprite 2 for waits[1] plus waits[2], then the cycle restarts at sprite 1.
            for (; i != animationSprites.Length - 1;)
            {
                image.sprite = animationSprites[i + 1];
                time = animationWaits[i++];
                while (time > 0f)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            time = animationWaits[i];
            while (time > 0f)
            {
                yield return new WaitForEndOfFrame();
            }
            // Starting a fresh coroutine repeats the cycle, and the current one then ends.
            StartCoroutine(SpriteAnimation());
        }
    }
}
