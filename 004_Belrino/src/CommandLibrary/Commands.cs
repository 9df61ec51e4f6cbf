using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;

namespace CommandLibrary
{
    /// <summary>
    /// Builds commands for a CommandQueue. A command is called once per update with the time left
    /// in that update; it returns true once done and leaves the time it did not use in deltaTime.
    /// A finished command starts over when called again, which Repeat relies on. Timed commands
    /// read their start value on their first call, not when they are built.
    /// </summary>
    public static class Commands
    {
        #region Flow

        public static CommandDelegate Do(CommandDo action)
        {
            Assert.IsTrue(action != null, "action != null");
            return (ref double deltaTime, string name) =>
            {
                action();
                return true;
            };
        }

        public static CommandDelegate WaitForSeconds(double seconds)
        {
            return Duration(seconds, null, t => { });
        }

        /// <summary>
        /// Ends the current update and finishes after frames more updates.
        /// </summary>
        public static CommandDelegate WaitForFrames(int frames)
        {
            var waited = 0;
            return (ref double deltaTime, string name) =>
            {
                if (waited < frames)
                {
                    waited++;
                    deltaTime = 0;
                    return false;
                }

                waited = 0;
                return true;
            };
        }

        public static CommandDelegate Sequence(params CommandDelegate[] commands)
        {
            Assert.IsTrue(commands != null, "commands != null");
            var index = 0;
            return (ref double deltaTime, string name) =>
            {
                while (index < commands.Length)
                {
                    if (!commands[index](ref deltaTime, name))
                    {
                        return false;
                    }

                    index++;
                }

                index = 0;
                return true;
            };
        }

        /// <summary>
        /// Runs all commands side by side; done when the last one is, leaving what that one left.
        /// </summary>
        public static CommandDelegate Parallel(params CommandDelegate[] commands)
        {
            Assert.IsTrue(commands != null, "commands != null");
            var finished = new bool[commands.Length];
            return (ref double deltaTime, string name) =>
            {
                var allFinished = true;
                var leftOver = deltaTime;
                for (var i = 0; i < commands.Length; i++)
                {
                    if (finished[i])
                    {
                        continue;
                    }

                    var commandDeltaTime = deltaTime;
                    finished[i] = commands[i](ref commandDeltaTime, name);
                    if (finished[i])
                    {
                        leftOver = System.Math.Min(leftOver, commandDeltaTime);
                    }
                    else
                    {
                        allFinished = false;
                    }
                }

                if (!allFinished)
                {
                    deltaTime = 0;
                    return false;
                }

                System.Array.Clear(finished, 0, finished.Length);
                deltaTime = leftOver;
                return true;
            };
        }

        /// <summary>
        /// Runs the commands in sequence, count times over.
        /// </summary>
        public static CommandDelegate Repeat(int count, params CommandDelegate[] commands)
        {
            var sequence = Sequence(commands);
            var done = 0;
            return (ref double deltaTime, string name) =>
            {
                while (done < count)
                {
                    if (!sequence(ref deltaTime, name))
                    {
                        return false;
                    }

                    done++;
                }

                done = 0;
                return true;
            };
        }

        /// <summary>
        /// Runs the commands in sequence again and again; never finishes. A pass that takes no
        /// time ends the update, so the loop goes on in the next one.
        /// </summary>
        public static CommandDelegate RepeatForever(params CommandDelegate[] commands)
        {
            var sequence = Sequence(commands);
            return (ref double deltaTime, string name) =>
            {
                while (true)
                {
                    var before = deltaTime;
                    if (!sequence(ref deltaTime, name))
                    {
                        return false;
                    }

                    if (deltaTime >= before)
                    {
                        deltaTime = 0;
                        return false;
                    }
                }
            };
        }

        /// <summary>
        /// Runs the commands in sequence if the condition holds when this command is reached;
        /// otherwise skips them.
        /// </summary>
        public static CommandDelegate Require(CommandCondition condition, params CommandDelegate[] commands)
        {
            var sequence = Sequence(commands);
            var started = false;
            return (ref double deltaTime, string name) =>
            {
                if (!started)
                {
                    if (!condition())
                    {
                        return true;
                    }

                    started = true;
                }

                if (!sequence(ref deltaTime, name))
                {
                    return false;
                }

                started = false;
                return true;
            };
        }

        /// <summary>
        /// Runs each command the coroutine yields to its end before asking for the next; a yielded
        /// null waits for the next update. The coroutine is created on the first call.
        /// </summary>
        public static CommandDelegate Coroutine(CommandCoroutine coroutine)
        {
            IEnumerator<CommandDelegate> routine = null;
            CommandDelegate current = null;
            return (ref double deltaTime, string name) =>
            {
                if (routine == null)
                {
                    routine = coroutine();
                }

                while (true)
                {
                    if (current == null)
                    {
                        if (!routine.MoveNext())
                        {
                            routine = null;
                            return true;
                        }

                        current = routine.Current;
                        if (current == null)
                        {
                            deltaTime = 0;
                            return false;
                        }
                    }

                    if (!current(ref deltaTime, name))
                    {
                        return false;
                    }

                    current = null;
                }
            };
        }

        /// <summary>
        /// Advances the queue once a frame by the unscaled frame time, so it runs while the game is
        /// paused with Time.timeScale 0.
        /// </summary>
        public static IEnumerator WaitTillFinishedUnscaled(this CommandQueue queue)
        {
            while (!queue.Update(Time.unscaledDeltaTime))
            {
                yield return null;
            }
        }

        #endregion Flow

        #region Transform

        public static CommandDelegate ScaleTo(GameObject gameObject, float scale, double duration, CommandEase ease = null)
        {
            return ScaleTo(gameObject.transform, Vector3.one * scale, duration, ease);
        }

        public static CommandDelegate ScaleTo(GameObject gameObject, Vector3 scale, double duration, CommandEase ease = null)
        {
            return ScaleTo(gameObject.transform, scale, duration, ease);
        }

        public static CommandDelegate ScaleTo(Transform transform, float scale, double duration, CommandEase ease = null)
        {
            return ScaleTo(transform, Vector3.one * scale, duration, ease);
        }

        public static CommandDelegate ScaleTo(Transform transform, Vector3 scale, double duration, CommandEase ease = null)
        {
            var start = Vector3.zero;
            return Tween(duration, ease,
                () => start = transform.localScale,
                t => transform.localScale = Interpolate(start, scale, t));
        }

        /// <summary>
        /// Scales to the start scale times factor, per axis.
        /// </summary>
        public static CommandDelegate ScaleBy(GameObject gameObject, float factor, double duration, CommandEase ease = null)
        {
            return ScaleBy(gameObject.transform, factor, duration, ease);
        }

        public static CommandDelegate ScaleBy(Transform transform, float factor, double duration, CommandEase ease = null)
        {
            var start = Vector3.zero;
            return Tween(duration, ease,
                () => start = transform.localScale,
                t => transform.localScale = Interpolate(start, start * factor, t));
        }

        /// <summary>
        /// Moves the world position, or the local one when local is set.
        /// </summary>
        public static CommandDelegate MoveTo(GameObject gameObject, Vector3 position, double duration, CommandEase ease = null, bool local = false)
        {
            return MoveTo(gameObject.transform, position, duration, ease, local);
        }

        public static CommandDelegate MoveTo(Transform transform, Vector3 position, double duration, CommandEase ease = null, bool local = false)
        {
            var start = Vector3.zero;
            return Tween(duration, ease,
                () => start = local ? transform.localPosition : transform.position,
                t =>
                {
                    if (local)
                    {
                        transform.localPosition = Interpolate(start, position, t);
                    }
                    else
                    {
                        transform.position = Interpolate(start, position, t);
                    }
                });
        }

        /// <summary>
        /// Moves the world position with easeX on x and easeY on y and z, which bends the path.
        /// </summary>
        public static CommandDelegate MoveToSeparateEase(GameObject gameObject, Vector3 position, double duration, CommandEase easeX, CommandEase easeY)
        {
            return MoveToSeparateEase(gameObject.transform, position, duration, easeX, easeY);
        }

        public static CommandDelegate MoveToSeparateEase(Transform transform, Vector3 position, double duration, CommandEase easeX, CommandEase easeY)
        {
            var start = Vector3.zero;
            return Duration(duration,
                () => start = transform.position,
                t =>
                {
                    var x = Interpolate(start, position, Apply(easeX, t));
                    var yz = Interpolate(start, position, Apply(easeY, t));
                    transform.position = new Vector3(x.x, yz.y, yz.z);
                });
        }

        /// <summary>
        /// Moves the world position along the cubic Bézier curve from the start through the two
        /// control points to end.
        /// </summary>
        public static CommandDelegate MoveAlongBezier(Transform transform, Vector3 controlPoint1, Vector3 controlPoint2, Vector3 end, double duration, CommandEase ease = null)
        {
            var start = Vector3.zero;
            return Tween(duration, ease,
                () => start = transform.position,
                t => transform.position = t == 1 ? end : Belrino.Extensions.Bezier4(start, controlPoint1, controlPoint2, end, (float)t));
        }

        /// <summary>
        /// Turns from the start rotation by rotation; the local rotation when local is set.
        /// </summary>
        public static CommandDelegate RotateBy(GameObject gameObject, Quaternion rotation, double duration, CommandEase ease = null, bool local = false)
        {
            var transform = gameObject.transform;
            var rotationRef = local
                ? new Ref<Quaternion>(() => transform.localRotation, value => transform.localRotation = value)
                : new Ref<Quaternion>(() => transform.rotation, value => transform.rotation = value);
            var start = Quaternion.identity;
            return Tween(duration, ease,
                () => start = rotationRef.Value,
                t => rotationRef.Value = Interpolate(start, start * rotation, t));
        }

        public static CommandDelegate RotateTo(Ref<Quaternion> rotation, Quaternion target, double duration, CommandEase ease = null)
        {
            var start = Quaternion.identity;
            return Tween(duration, ease,
                () => start = rotation.Value,
                t => rotation.Value = Interpolate(start, target, t));
        }

        #endregion Transform

        #region Values

        public static CommandDelegate AlphaTo(CanvasGroup canvasGroup, float alpha, double duration, CommandEase ease = null)
        {
            return ChangeTo(new Ref<float>(() => canvasGroup.alpha, value => canvasGroup.alpha = value), alpha, duration, ease);
        }

        public static CommandDelegate AlphaTo(TMP_Text text, float alpha, double duration, CommandEase ease = null)
        {
            return ChangeTo(new Ref<float>(() => text.alpha, value => text.alpha = value), alpha, duration, ease);
        }

        public static CommandDelegate AlphaTo(SpriteRenderer spriteRenderer, float alpha, double duration, CommandEase ease = null)
        {
            return ChangeTo(
                new Ref<float>(() => spriteRenderer.color.a, value =>
                {
                    var color = spriteRenderer.color;
                    color.a = value;
                    spriteRenderer.color = color;
                }),
                alpha, duration, ease);
        }

        public static CommandDelegate ChangeTo(Ref<float> value, float target, double duration, CommandEase ease = null)
        {
            var start = 0f;
            return Tween(duration, ease,
                () => start = value.Value,
                t => value.Value = (float)(start * (1 - t) + target * t));
        }

        public static CommandDelegate ChangeTo(Ref<Vector2> value, Vector2 target, double duration, CommandEase ease = null)
        {
            var start = Vector2.zero;
            return Tween(duration, ease,
                () => start = value.Value,
                t => value.Value = start * (float)(1 - t) + target * (float)t);
        }

        #endregion Values

        #region Private

        /// <summary>
        /// A command lasting duration seconds: start runs on its first call, then step gets the
        /// elapsed share, 0 to 1, on every call, ending with exactly 1.
        /// </summary>
        private static CommandDelegate Duration(double duration, System.Action start, CommandDuration step)
        {
            var elapsed = 0.0;
            var started = false;
            return (ref double deltaTime, string name) =>
            {
                if (!started)
                {
                    started = true;
                    elapsed = 0;
                    if (start != null)
                    {
                        start();
                    }
                }

                elapsed += deltaTime;
                if (elapsed < duration)
                {
                    deltaTime = 0;
                    step(elapsed / duration);
                    return false;
                }

                deltaTime = elapsed - duration;
                started = false;
                step(1);
                return true;
            };
        }

        /// <summary>
        /// A Duration whose share is eased (linear without an ease); the last step still gets 1.
        /// </summary>
        private static CommandDelegate Tween(double duration, CommandEase ease, System.Action start, CommandDuration step)
        {
            return Duration(duration, start, t => step(Apply(ease, t)));
        }

        private static double Apply(CommandEase ease, double t)
        {
            return ease == null || t == 1 ? t : ease(t);
        }

        /// <summary>
        /// Unclamped, so eases that overshoot carry past the target; t 0 and 1 give start and end
        /// exactly.
        /// </summary>
        private static Vector3 Interpolate(Vector3 start, Vector3 end, double t)
        {
            return start * (float)(1 - t) + end * (float)t;
        }

        private static Quaternion Interpolate(Quaternion start, Quaternion end, double t)
        {
            return t == 1 ? end : Quaternion.SlerpUnclamped(start, end, (float)t);
        }

        #endregion Private
    }
}
