// Stand-in for UnityEngine.Component / Behaviour / MonoBehaviour / ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return (object)_gameObject != null ? _gameObject.transform : null; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
        public bool CompareTag(string t) { return _gameObject.CompareTag(t); }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return _gameObject.GetComponentInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        /// <summary>Enabling / disabling sends OnEnable / OnDisable when the object is active.</summary>
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                World.Sync(this);
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && (object)_gameObject != null && _gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _enabledState;
        internal bool _started;

        #region Coroutines

        /// <summary>Runs the routine to its first yield now, then on with the frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return Start(routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = World.FindMessage(GetType(), methodName, value == null ? 0 : 1);
            if (m == null && value == null) m = World.FindMessage(GetType(), methodName, 1);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = m.Invoke(this, m.GetParameters().Length == 0 ? new object[0] : new[] { value }) as IEnumerator;
            return routine == null ? null : Start(routine, methodName);
        }

        Coroutine Start(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (_destroyed) return null;
            if (!_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var runner = new CoroutineRunner(this, routine, methodName);
            World.coroutines.Add(runner);
            runner.Run(false);
            return runner.handle;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var r in World.coroutines)
            {
                if (r.owner == (object)this && r.root == routine) r.Finish();
            }
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.runner != null && routine.runner.owner == (object)this) routine.runner.Finish();
        }
        public void StopAllCoroutines() { World.StopCoroutines(this); }

        #endregion
        #region Invoke

        /// <summary>Calls the method by name after the time (scaled seconds).</summary>
        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
        /// <summary>
        /// This stub accepts any repeatRate unchecked. Unity throws a UnityException when
        /// repeatRate is above zero but no more than 0.00001. A rate of 0 is how Invoke asks for a
        /// single call.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            World.invokes.Add(new InvokeEntry { owner = this, methodName = methodName, time = Time.time + time, repeatRate = repeatRate });
        }
        public void CancelInvoke(string methodName)
        {
            World.invokes.RemoveAll(i => i.owner == (object)this && i.methodName == methodName && (i.cancelled = true));
        }

        #endregion
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        /// <summary>A new instance; its Awake and OnEnable run at once, as in Unity.</summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Cloner.InitDefaults(so, 0);
            so.Wake();
            return so;
        }

        internal void Wake()
        {
            SendOwn("Awake");
            SendOwn("OnEnable");
        }

        void SendOwn(string message)
        {
            for (Type t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                var m = t.GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                    | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try
                {
                    m.Invoke(this, null);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e, this);
                }
                return;
            }
        }
    }
}
