// Stand-in for Unity's yield instructions: Coroutine, WaitForSeconds, WaitUntil, CustomYieldInstruction, AsyncOperation ...
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    /// <summary>The handle of a started coroutine; yield it to wait for that coroutine to end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal CoroutineRunner runner;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float _until;
        /// <summary>
        /// The deadline is fixed at construction. Time.realtimeSinceStartup here advances only as
        /// Engine.Step adds each frame's deltaTime, so the wait lasts stepped frames and not
        /// wall-clock time as in Unity.
        /// </summary>
        public WaitForSecondsRealtime(float time) { _until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < _until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return !_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return _predicate(); } }
    }

    /// <summary>An operation that finishes over frames (scene loads, resource loads).</summary>
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> _completed;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        internal void Complete()
        {
            progress = 1f; isDone = true;
            var c = _completed; _completed = null;
            if (c == null) return;
            try
            {
                c(this);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
