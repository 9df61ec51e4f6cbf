/*
 * Makes its object pulse forever. After each wait of wobbleOffset seconds it scales to 1.1 and
 * back twice at 0.1 seconds per step, so one cycle lasts wobbleOffset plus 0.4 seconds.
 */
using CommandLibrary;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class HighlightWobbleComponent : UnityEngine.MonoBehaviour
    {
        [UnityEngine.SerializeField] float wobbleOffset;

        // Awake is called when the script instance is being loaded.
        void Awake()
        {
            Assert.IsTrue(wobbleOffset > 0, "wobbleOffset > 0");
            StartWobble();
        }

        void StartWobble()
        {
            CommandQueue queue = new CommandQueue();
            queue.Enqueue(Commands.RepeatForever(
                Commands.Sequence(
                    Commands.WaitForSeconds(wobbleOffset),
                    Commands.ScaleTo(this.gameObject, 1.1f, 0.1f, Ease.InOutSin()),
                    Commands.ScaleTo(this.gameObject, 1.0f, 0.1f, Ease.InOutSin()),
                    Commands.ScaleTo(this.gameObject, 1.1f, 0.1f, Ease.InOutSin()),
                    Commands.ScaleTo(this.gameObject, 1.0f, 0.1f, Ease.InOutSin())
                )
            ));

            // Runs as this component's coroutine, so deactivating the object stops it, and since
            // only Awake starts it, re-enabling does not resume it.
            StartCoroutine(queue.WaitTillFinished(true));

        }
    }
}
