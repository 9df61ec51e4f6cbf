/*
 * Plays one-shot score animations on a spawned effect object: a matched tile pair, a single bonus
 * tile, or a score popup alone. MatchEffectData carries the tiles, score and merged callbacks.
 * Each Show...Self method hides the score text, wraps its coroutine in a named CommandQueue and
 * runs it with StartCoroutine on this object. Every coroutine ends by destroying this object, and
 * the tile versions also destroy the tiles they animated, so one instance serves one effect.
 */
using System;
using System.Collections.Generic;
using CommandLibrary;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Immutable bundle for one match or bonus effect. TileB may be null, which only the bonus
    /// effect accepts.
    /// </summary>
    public struct MatchEffectData
    {
        private readonly GameController gameController;
        private readonly TileView tileA;
        private readonly TileView tileB;
        private readonly Action finishedCallback;
        private readonly int score;

        /// <summary>
        /// Requires a controller, a tile A and a positive score; tileB is not checked here.
        /// </summary>
        public MatchEffectData(GameController gameController, TileView tileA, TileView tileB, int score,
            [NotNull] List<Action> finishedCallbacks)
        {
            Assert.IsTrue(gameController != null, "gameController != null");
            Assert.IsTrue(tileA != null, "tileA != null");
            Assert.IsTrue(score > 0, "score > 0");

            this.gameController = gameController;
            this.tileA = tileA;
            this.tileB = tileB;
            this.score = score;
            // The callbacks collapse into one action that runs them in list order. The list is
            // captured by reference, so callbacks added to it before this action runs are
            // included.
            finishedCallback = () => { finishedCallbacks.ForEach(cb => cb()); };
        }

        public GameController GameController => gameController;

        public TileView TileA => tileA;

        public Action FinishedCallback => finishedCallback;

        public TileView TileB => tileB;

        public int Score => score;
    }

    public class MatchEffect : MonoBehaviour
    {
        /// <summary>
        /// Serialized timings in seconds that drive the tile moves and the score popup.
        /// </summary>
        [SerializeField] private float zMovementDuration;
        [SerializeField] private float moveTogetherDuration;
        [SerializeField] private float moveApartDuration;
        [SerializeField] private float waitDuration;
        [SerializeField] private TextMeshPro score;
        /// <summary>
        /// Holds the running effect's data so later steps and the finished-callback closure read
        /// it.
        /// </summary>
        private MatchEffectData MatchEffectData { get; set; }

        /// <summary>
        /// Delay before the score popup in the match effect. Example: together 0.3, apart 0.2 and
        /// wait 0.1 give 0.7. That leaves out the 0.13 s bounce and the final shrink, so the popup
        /// starts while the tiles are still bouncing.
        /// </summary>
        public float MatchEffectDuration => moveTogetherDuration + moveApartDuration + (waitDuration * 2);

        /// <summary>
        /// Hides the score until its step comes, then runs the match coroutine. This runs only once
        /// per instance, since the coroutine destroys this object.
        /// </summary>
        public void ShowMatchEffectSelf(MatchEffectData matchEffectData)
        {
            score.gameObject.SetActive(false);
            var commandQueue = new CommandQueue("MatchEffect");
            commandQueue.Enqueue(Commands.Coroutine(() => ShowMatchEffect(matchEffectData)));
            StartCoroutine(commandQueue.WaitTillFinished());
        }
        public void ShowBonusScoreEffectSelf(MatchEffectData matchEffectData)
        {
            score.gameObject.SetActive(false);
            var commandQueue = new CommandQueue("BonusScore");
            commandQueue.Enqueue(Commands.Coroutine(() => ShowBonusScoreEffect(matchEffectData)));
            StartCoroutine(commandQueue.WaitTillFinished());
        }
        public void ShowScoreEffectSelf(ScoreEffectData scoreEffectData)
        {
            score.gameObject.SetActive(false);
            var commandQueue = new CommandQueue("NormalScore");
            commandQueue.Enqueue(Commands.Coroutine(() => ShowScoreEffect(scoreEffectData)));
            StartCoroutine(commandQueue.WaitTillFinished());
        }

        /// <summary>
        /// Asserts the data is not default and has a second tile, then stores it for the callback
        /// closure.
        /// </summary>
        public IEnumerator<CommandDelegate> ShowMatchEffect(MatchEffectData matchEffectData)
        {
            {
                var default1 = default(MatchEffectData);
                Assert.IsFalse(matchEffectData.Equals(default1), "matchEffectData.Equals(default(MatchEffectData))");
                Assert.IsTrue(matchEffectData.TileB != null, "matchEffectData.TileB != null");
                MatchEffectData = matchEffectData;
                TileView tileA = MatchEffectData.TileA;
                PrepareTileForEffect(tileA);
            }
            PrepareTileForEffect(MatchEffectData.TileB);
            var transformA = MatchEffectData.TileA.transform;
            var transformB = MatchEffectData.TileB.transform;
            // Both tiles move to one shared z, one below the smaller of the two. Example: z values
            // 3 and 5 both become 2.
            var lowestZ = Mathf.Min(transformA.position.z, transformB.position.z);
            lowestZ--;
            var transformATargetPoint = transformA.position;
            transformATargetPoint.z = lowestZ;
            var transformBTargetPoint = transformB.position;
            transformBTargetPoint.z = lowestZ;
            transformA.position = transformATargetPoint;
            transformB.position = transformBTargetPoint;
            var center = (transformATargetPoint + transformBTargetPoint) / 2;
            // Half a scaled tile width. The final points sit one scaled width apart, one on each
            // side of the midpoint.
            var widthOffset = MatchEffectData.TileA.Size2D.x / 2 * GameView.Scale;
            var targetAHalfWay = Vector3.zero;
            var targetBHalfWay = Vector3.zero;
            var targetABounce = Vector3.zero;
            var targetBBounce = Vector3.zero;
            // Tile A counts as the left tile when its x is at or left of the midpoint, which
            // includes equal x. The right-hand tile gets one extra sorting order so it draws over
            // the left one where they meet.
            if (transformA.position.x <= center.x)
            {
                MatchEffectData.TileB.SortingOrder++;
                transformATargetPoint = center - new Vector3 {x = widthOffset};
                transformBTargetPoint = center + new Vector3 {x = widthOffset};

                // Each tile first pulls one unit outward at the midpoint's height. It then slams
                // in, overshoots 0.1 outward, and settles.
                targetAHalfWay = new Vector3(transformA.position.x - 1, center.y, transformA.position.z);
                targetBHalfWay = new Vector3(transformB.position.x + 1, center.y, transformB.position.z);

                targetABounce = transformATargetPoint - new Vector3 {x = .1f};
                targetBBounce = transformBTargetPoint + new Vector3 {x = .1f};
            }
            else
            {
                MatchEffectData.TileA.SortingOrder++;
                transformATargetPoint = center + new Vector3 {x = widthOffset};
                transformBTargetPoint = center - new Vector3 {x = widthOffset};

                targetAHalfWay = new Vector3(transformA.position.x + 1, center.y, transformA.position.z);
                targetBHalfWay = new Vector3(transformB.position.x - 1, center.y, transformB.position.z);

                targetABounce = transformATargetPoint + new Vector3 {x = .1f};
                targetBBounce = transformBTargetPoint - new Vector3 {x = .1f};
            }

            // The score starts hidden, at scale zero, 0.8 above the midpoint.
            score.transform.position = center + new Vector3 {y = .8f};
            score.transform.localScale = Vector3.zero;
            score.text = matchEffectData.Score.ToString();
            // Reads the stored property rather than the parameter, and skips a missing callback.
            var doFinishedCallback = (Action) (() =>
            {
                if (MatchEffectData.FinishedCallback != null)
                {
                    MatchEffectData.FinishedCallback();
                }
            });
            // Three tracks run together. Each tile track moves out, waits, slams in with a 0.08 s
            // overshoot and a 0.05 s settle, waits again, and shrinks to zero. Only tile A's track
            // plays the hit sound, so it sounds once per match. The score track waits
            // MatchEffectDuration, runs the finished callback, pops the score in over 0.4 s, then
            // fades it while it rises. The rise target is taken when the command is built, so the
            // score ends 0.8 + 0.6 = 1.4 above the midpoint.
            yield return Commands.Parallel(
                Commands.Sequence(
                    Commands.MoveTo(transformA, targetAHalfWay, moveApartDuration, Ease.InOutSin()),
                    Commands.WaitForSeconds(waitDuration),
                    Commands.Do(() => AudioController.Instance.PlayAudio(SoundEffectType.TileMatchHit)),
                    Commands.MoveTo(transformA, transformATargetPoint, moveTogetherDuration, Ease.InSin()),
                    Commands.MoveTo(transformA, targetABounce, 0.08f, Ease.InSin()),
                    Commands.MoveTo(transformA, transformATargetPoint, 0.05f, Ease.InSin()),
                    Commands.WaitForSeconds(waitDuration),
                    Commands.ScaleTo(transformA, 0, moveTogetherDuration, Ease.OutSin())
                ),
                Commands.Sequence(
                    Commands.MoveTo(transformB, targetBHalfWay, moveApartDuration, Ease.InOutSin()),
                    Commands.WaitForSeconds(waitDuration),
                    Commands.MoveTo(transformB, transformBTargetPoint, moveTogetherDuration, Ease.InSin()),
                    Commands.MoveTo(transformB, targetBBounce, 0.08f, Ease.OutSin()),
                    Commands.MoveTo(transformB, transformBTargetPoint, 0.05f, Ease.InSin()),                    
                    Commands.WaitForSeconds(waitDuration),
                    Commands.ScaleTo(transformB, 0, moveTogetherDuration, Ease.OutSin())
                ),
                Commands.Parallel(
                    Commands.Sequence(
                        Commands.WaitForSeconds(MatchEffectDuration),
                        Commands.Do(() => doFinishedCallback()),
                        Commands.Do(() => score.gameObject.SetActive(true)),
                        Commands.ScaleTo(score.gameObject, 1, .4, Ease.OutElastic()),
                        Commands.WaitForSeconds(.1),
                        Commands.Parallel(
                            Commands.AlphaTo(score, 0, moveApartDuration * 2, Ease.OutExpo()),
                            Commands.MoveTo(score.transform, score.transform.position + new Vector3 {y = .6f},
                                moveApartDuration * 2, Ease.InQuad())
                        )
                    )
                )
            );
            // Runs after the parallel command returns, removing both tiles and this effect object.
            Destroy(MatchEffectData.TileA.gameObject);
            Destroy(MatchEffectData.TileB.gameObject);
            Destroy(gameObject);
        }

        /// <summary>
        /// Single-tile version: tile B is neither checked nor used. The tile moves one unit lower
        /// in z and shrinks while the shared score sequence plays.
        /// </summary>
        public IEnumerator<CommandDelegate> ShowBonusScoreEffect(MatchEffectData matchEffectData)
        {
            {
                var default1 = default(MatchEffectData);
                Assert.IsFalse(matchEffectData.Equals(default1), "matchEffectData.Equals(default(MatchEffectData))");
                MatchEffectData = matchEffectData;
                TileView tileA = MatchEffectData.TileA;
                PrepareTileForEffect(tileA);
            }
            var transformA = MatchEffectData.TileA.transform;
            var lowestZ = transformA.position.z;
            lowestZ--;
            var transformATargetPoint = transformA.position;
            transformATargetPoint.z = lowestZ;
            transformA.position = transformATargetPoint;

            // The score starts one unit above the tile. ScoreCommandSequence, built after this
            // line, lifts it to two units above.
            score.transform.position = transformATargetPoint + new Vector3 {y = 1};
            score.transform.localScale = Vector3.zero;
            score.text = matchEffectData.Score.ToString();


            yield return Commands.Parallel(
                Commands.Sequence(
                    Commands.ScaleTo(transformA, 0, moveTogetherDuration, Ease.OutSin())                ),
                ScoreCommandSequence()  
            );

            Destroy(MatchEffectData.TileA.gameObject);
            Destroy(gameObject);
        }
        /// <summary>
        /// Score popup with no tile. It rejects default data, whose zero score the constructor
        /// never allows.
        /// </summary>
        public IEnumerator<CommandDelegate> ShowScoreEffect(ScoreEffectData scoreEffectData)
        {
            {
                var default1 = default(ScoreEffectData);
                Assert.IsFalse(scoreEffectData.Equals(default1), "scoreEffectData.Equals(default(ScoreEffectData))");
                score.transform.position = scoreEffectData.Position + new Vector3 { y = 1 };
                score.transform.localScale = Vector3.zero;
                score.text = scoreEffectData.Score.ToString();
            }
           
            yield return ScoreCommandSequence();
            Destroy(gameObject);
        }
        /// <summary>
        /// Shows the score and scales it to 1 over moveTogetherDuration, then fades it and lifts it
        /// one unit over twice moveApartDuration. The lift target is read from the score's position
        /// when this is called, so callers must place the score first.
        /// </summary>
        private CommandDelegate ScoreCommandSequence()
        {
            return Commands.Sequence(
                    Commands.Do(() => score.gameObject.SetActive(true)),
                    Commands.ScaleTo(score.gameObject, 1, moveTogetherDuration, Ease.OutSin()),
                    Commands.Parallel(
                        Commands.AlphaTo(score, 0, moveApartDuration * 2, Ease.OutExpo()),
                        Commands.MoveTo(score.transform, score.transform.position + new Vector3 { y = 1 },
                            moveApartDuration * 2, Ease.InSin())
                    )
                );
        }

        /// <summary>
        /// Puts a tile into its effect state: unblocked, at sorting order 5000, shadowless and
        /// deselected.
        /// </summary>
        private static void PrepareTileForEffect(TileView tile)
        {
            Assert.IsTrue(tile != null, "tile != null");
            tile.IsBlocked = false;
            tile.SortingOrder = 5000;
            tile.ShadowType = ShadowType.None;
            tile.ShowDeselect();
        }
    }
}
