/*
 * Slides a set of RectTransforms between an in-position (startVectors) and an out-position (start
 * minus the matching moveVector) using CommandLibrary tweens. transforms and moveVectors are
 * parallel lists that share an index. Start waits two frames, then CalculateStartVectors records
 * the in-positions; TransiteIn, SetTransiteInVectors and an immediate TransitionAllOut need those
 * positions. isTransitedIn guards the whole-set transitions. allreadyOutIndices remembers the
 * elements sent out by name, so TransitionAllIn leaves them out until TransiteIn by name clears
 * them. With handleActivation, the GameObject is activated before sliding in and deactivated after
 * sliding out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CommandLibrary;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class InterfaceTransition : MonoBehaviour
    {
        public bool IsTransitedIn
        {
            get { return isTransitedIn; }
            set { isTransitedIn = value; }
        }

        [SerializeField] private bool handleActivation = false;
        [SerializeField] private bool isTransitedIn = false;
        [SerializeField] private bool shouldBounce = false;
        [SerializeField] private double duration;
        [SerializeField] private List<RectTransform> transforms;
        [SerializeField] private List<Vector2> moveVectors;

        /// <summary>
        /// Null until CalculateStartVectors runs.
        /// </summary>
        private List<Vector2> startVectors;
        /// <summary>
        /// Kept so that TransitionAllIn can cancel a slide-out, including its queued deactivation.
        /// </summary>
        private Coroutine outRoutine;
        /// <summary>
        /// Indices added only by TransiteOut(string) and removed only by TransiteIn(string).
        /// </summary>
        List<int> allreadyOutIndices = new List<int>();

        public void TransitionAllIn()
        {
            if (isTransitedIn) return;
            // Without this stop, a still-running slide-out could deactivate the object after it
            // has come back in.
            if (outRoutine != null)
            {
                StopCoroutine(outRoutine);
                outRoutine = null;
            }
            var queue = new CommandQueue();

            if (handleActivation)
            {
                gameObject.SetActive(true);
                queue.Enqueue(Commands.WaitForFrames(1));
            }

            // Set before the tweens run, so a TransitionAllOut during the slide-in is not ignored.
            isTransitedIn = true;
            Assert.IsTrue(gameObject.activeInHierarchy,
                "gameObject.activeInHierarchy");

            // Elements sent out by name are skipped. IndexOf makes each check a linear search.
            queue.Enqueue(Commands.Parallel(transforms.Where(tr => !allreadyOutIndices.Contains(transforms.IndexOf(tr))).Select(t => TransiteIn(t))
                .ToArray()));

            StartCoroutine(queue.WaitTillFinished());
        }

        public CommandDelegate TransiteIn(string goName)
        {
            // Matches the first transform with that name. Neither by-name method changes
            // isTransitedIn.
            var rt = transforms.Find(t => t.gameObject.name == goName);
            if (rt != null)
            {
                var i = transforms.IndexOf(rt);
                if (allreadyOutIndices.Contains(i))
                {
                    allreadyOutIndices.Remove(i);
                }
                return TransiteIn(rt);
            }

            Debug.LogWarning("A gameObject with the name " + goName + " is not a member of " + this + "!");
            return Commands.Do(() => { });
        }

        public CommandDelegate TransiteIn(RectTransform t)
        {
            Assert.IsTrue(startVectors != null, "startVectors != null");
            Assert.IsTrue(transforms != null, "transforms != null");

            var i = transforms.IndexOf(t);
            // An unknown transform yields a no-op command, so callers can still enqueue the
            // result.
            if (i != -1)
            {
                // Tweens anchoredPosition back to the recorded in-position; shouldBounce chooses
                // an overshooting ease.
                return Commands.ChangeTo(GetTransformRef(t), startVectors[i], duration,
                    shouldBounce ? Ease.OutBack(0.6f) : Ease.OutHermite());
            }
                
            Debug.LogWarning("RectTransform " + t + " is not a member of " + this + "!");
            return Commands.Do(() => { });
            

            
        }

        public void TransitionAllOut(bool immediately = false)
        {
            // Calling this while already out does nothing, including no deactivation.
            if (!isTransitedIn) return;

            Assert.IsTrue(gameObject.activeInHierarchy,
                "gameObject.activeInHierarchy");

            isTransitedIn = false;
            var queue = new CommandQueue();

            if (immediately)
            {
                for(int i = 0; i < transforms.Count; i++)
                {
                    // Out-position example: start (0,100) with move (0,300) gives (0,-200).
                    transforms[i].anchoredPosition = startVectors[i] - moveVectors[i];
                }
            }
            else
            {
                // All elements are animated, including those already out by name, and
                // allreadyOutIndices is left unchanged.
                queue.Enqueue(Commands.Parallel(transforms.Select(t => TransiteOut(t)).ToArray()));
            }

            // The condition is checked when the command runs; the immediate branch also reaches
            // this point through the queue.
            queue.Enqueue(Commands.Require(() => handleActivation, Commands.Do(() => { gameObject.SetActive(false); })));

            outRoutine = StartCoroutine(queue.WaitTillFinished());
        }

        public CommandDelegate TransiteOut(string goName)
        {
            var rt = transforms.Find(t => t.gameObject.name == goName);
            if (rt != null)
            {
                var i = transforms.IndexOf(rt);
                // A second call for an element already out by name returns a no-op instead of
                // tweening it again.
                if (!allreadyOutIndices.Contains(i))
                {
                    allreadyOutIndices.Add(i);
                    return TransiteOut(rt);
                }
                else
                {
                    return Commands.Do(() => { });
                }
            }

            Debug.LogWarning("A gameObject with the name " + goName + " is not a member of " + this + "!");
            return Commands.Do(() => { });
        }

        public CommandDelegate TransiteOut(RectTransform t)
        {
            
            var i = transforms.IndexOf(t);
            if (i != -1)
            {
                return Commands.ChangeTo(GetTransformRef(t), startVectors[i] - moveVectors[i], duration,
                    shouldBounce ? Ease.InBack(0.6f) : Ease.InHermite());
            }
            
            Debug.LogWarning("RectTransform " + t + " is not a member of " + this + "!");
            return Commands.Do(() => { });
            
        }

        private void Awake()
        {
            // Only logs a mismatch; a shorter moveVectors list still throws later when it is
            // indexed.
            Debug.Assert(transforms.Count == moveVectors.Count,
                "Transforms and moves have not the same length!");
        }

        public void  CalculateStartVectors()
        {
            startVectors = new List<Vector2>();
            for (int i = 0; i < transforms.Count; i++)
            {
                // If the element is currently in, its position is the in-position; if it is out,
                // the move is added back. For example, (0,-200) plus (0,300) gives (0,100).
                startVectors.Add(isTransitedIn
                    ? transforms[i].anchoredPosition
                    : transforms[i].anchoredPosition + moveVectors[i]);
            }
        }

        private IEnumerator Start()
        {
            // Two frames pass before the anchored positions are read.
            yield return null;
            yield return null;
            CalculateStartVectors();
            if (handleActivation && !isTransitedIn)
            {
                // Objects that begin out are hidden only after their in-positions have been
                // recorded.
                gameObject.SetActive(false);
            }
        }

        CommandLibrary.Ref<Vector2> GetTransformRef(RectTransform trans)
        {
            // A getter/setter pair, so each tween step writes directly to anchoredPosition.
            return new CommandLibrary.Ref<Vector2>(() => trans.anchoredPosition,
                value => { trans.anchoredPosition = value; });
        }

        void OnDisable()
        {
            // Also stops any running slide-out, so its deactivation command never runs. outRoutine
            // keeps its old value.
            StopAllCoroutines();
        }

        public void SetTransiteInVectors(int element, Vector2 start, Vector2 move)
        {
            // Only the upper bound is checked, and startVectors must already exist.
            Assert.IsTrue(element < moveVectors.Count, "element < moveVectors.Count");
            startVectors[element] = start;
            moveVectors[element] = move;
        }

        public Vector2 GetMoveVector(int element)
        {
            Assert.IsTrue(element < moveVectors.Count, "element < moveVectors.Count");
            return moveVectors[element];
        }
    }
}
