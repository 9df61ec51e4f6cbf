// Stand-in for UnityEngine.Animator / AnimationClip: parameters and the played state kept; no state machine runs, so no transition ever happens.
// Animation events a clip would hold can be added (Engine.AddAnimationEvent): a trigger sends them after their time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int _hash;
        internal float _time;
        public int shortNameHash { get { return _hash; } }
        public float normalizedTime { get { return _time; } }
        /// <summary>No clip is loaded: states last no time.</summary>
        public float length { get { return 0f; } }
    }

    public struct AnimatorTransitionInfo
    {
        public bool anyState { get { return false; } }
    }

    public sealed class AnimationClip : Object { }

    /// <summary>An animation event as a clip holds it: after the trigger, at that time, the method is called on the receiver.</summary>
    [Serializable]
    internal sealed class AnimatorEvent
    {
        public string trigger;
        public float time;
        public MonoBehaviour receiver;
        public string methodName;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
        AnimatorStateInfo _state;
        /// <summary>Not readonly, so that Instantiate copies the events with their receivers remapped.</summary>
        List<AnimatorEvent> _events = new List<AnimatorEvent>();

        public float speed { get; set; } = 1f;
        public bool isInitialized { get { return gameObject != null && gameObject.activeInHierarchy; } }

        /// <summary>A stable hash of a name (FNV-1a), used for states and parameters alike.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name ?? string.Empty) { hash ^= c; hash *= 16777619; }
                return (int)hash;
            }
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            _state = new AnimatorStateInfo { _hash = StringToHash(stateName), _time = normalizedTime };
        }
        public void Update(float deltaTime) { }
        public bool IsInTransition(int layerIndex) { return false; }
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo(); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return _state; }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id)
        {
            _parameters[id] = true;
            foreach (AnimatorEvent e in _events)
            {
                if (StringToHash(e.trigger) == id && e.receiver) e.receiver.StartCoroutine(SendEvent(e));
            }
        }
        public void SetBool(string name, bool value) { _parameters[StringToHash(name)] = value; }
        public void SetInteger(string name, int value) { _parameters[StringToHash(name)] = value; }
        public int GetInteger(string name) { object v; return _parameters.TryGetValue(StringToHash(name), out v) ? (int)v : 0; }

        /// <summary>Adds an animation event: after SetTrigger(trigger), at that time (scaled game time, over speed) the
        /// method (no arguments, private too) is called on the receiver.</summary>
        internal void AddEvent(string trigger, float time, MonoBehaviour receiver, string methodName)
        {
            _events.Add(new AnimatorEvent { trigger = trigger, time = time, receiver = receiver, methodName = methodName });
        }

        IEnumerator SendEvent(AnimatorEvent e)
        {
            yield return new WaitForSeconds(speed > 0f ? e.time / speed : e.time);
            if (e.receiver && !World.Send(e.receiver, e.methodName))
            {
                Debug.LogError("Animation event " + e.receiver.GetType().Name + "." + e.methodName + " was not found.");
            }
        }
    }
}
