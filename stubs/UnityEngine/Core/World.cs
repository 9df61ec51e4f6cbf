// Stand-in for the Unity player loop: the live objects, lifecycle messages found by name, coroutines, Invoke and deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The engine's state: what lives in the scenes and what runs each frame.</summary>
    internal static class World
    {
        #region State

        /// <summary>Every live GameObject (scene objects; prefab assets are not here).</summary>
        internal static readonly List<GameObject> objects = new List<GameObject>();
        /// <summary>Every awoken MonoBehaviour, in the order they woke.</summary>
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<CoroutineRunner> coroutines = new List<CoroutineRunner>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();

        /// <summary>More than zero while a scene or a root is being built: components get no messages yet.</summary>
        internal static int suspend;
        /// <summary>More than zero while a prefab is being built: new GameObjects are assets, outside every scene.</summary>
        internal static int buildingAsset;

        internal static void Reset()
        {
            foreach (var go in objects.ToArray())
            {
                foreach (var c in go._components) c._destroyed = true;
                go._destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            suspend = 0;
            buildingAsset = 0;
        }

        #endregion
        #region Messages

        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            Dictionary<string, MethodInfo> byName;
            if (!messageCache.TryGetValue(type, out byName)) messageCache[type] = byName = new Dictionary<string, MethodInfo>();
            string key = argCount == 0 ? name : name + "/" + argCount;
            MethodInfo m;
            if (byName.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
            {
                foreach (var candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (candidate.Name == name && candidate.GetParameters().Length == argCount && !candidate.ContainsGenericParameters)
                    {
                        m = candidate;
                        break;
                    }
                }
            }
            byName[key] = m;
            return m;
        }

        /// <summary>Calls the message on the behaviour if its type has it; an IEnumerator result runs as a coroutine.
        /// An exception is logged and the caller goes on, as in Unity.</summary>
        internal static bool Send(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMessage(mb.GetType(), name, args.Length);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(mb, args);
                var routine = result as IEnumerator;
                if (routine != null) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, mb);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e, mb);
            }
            return true;
        }

        /// <summary>Sends the message to every awoken, enabled behaviour (application focus, pause, quit).</summary>
        internal static void Broadcast(string name, params object[] args)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (!mb._destroyed && mb._enabledState) Send(mb, name, args);
            }
        }

        #endregion
        #region Lifecycle

        internal static bool IsLive(GameObject go)
        {
            return (object)go != null && !go._destroyed && go.transform.root.gameObject._scene != null;
        }

        /// <summary>Brings the component's lifecycle in line with its object's state: Awake and OnEnable when it
        /// becomes active, OnDisable when it stops being so.</summary>
        internal static void Sync(Component c)
        {
            var mb = c as MonoBehaviour;
            if ((object)mb == null || suspend > 0 || mb._destroyed) return;
            GameObject go = mb._gameObject;
            if (!IsLive(go)) return;
            if (!go.activeInHierarchy)
            {
                if (mb._enabledState)
                {
                    mb._enabledState = false;
                    Send(mb, "OnDisable");
                }
                StopCoroutines(mb);
                return;
            }
            if (!mb._awoken)
            {
                mb._awoken = true;
                behaviours.Add(mb);
                Send(mb, "Awake");
                if (mb._destroyed || !go.activeInHierarchy) return;
            }
            bool want = mb.enabled;
            if (want && !mb._enabledState)
            {
                mb._enabledState = true;
                Send(mb, "OnEnable");
            }
            else if (!want && mb._enabledState)
            {
                mb._enabledState = false;
                Send(mb, "OnDisable");
            }
        }

        /// <summary>Syncs every component of the object and of its children.</summary>
        internal static void Sync(GameObject go)
        {
            if (suspend > 0 || (object)go == null || go._destroyed) return;
            foreach (var c in go._components.ToArray()) Sync(c);
            foreach (var child in go.transform._children.ToArray()) Sync(child.gameObject);
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var child in go.transform._children) Collect(child.gameObject, into);
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj._destroyed || obj._dying) return;
            obj._dying = true;
            var go = obj as GameObject;
            var c = obj as Component;
            if ((object)go != null) DestroyGameObject(go);
            else if ((object)c != null) DestroyComponent(c);
            else obj._destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            var mb = c as MonoBehaviour;
            if ((object)mb != null) Retire(mb);
            c._destroyed = true;
            if ((object)c._gameObject != null) c._gameObject._components.Remove(c);
        }

        static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (var g in all)
            {
                foreach (var c in g._components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if ((object)mb != null && mb._enabledState && !mb._destroyed)
                    {
                        mb._enabledState = false;
                        Send(mb, "OnDisable");
                    }
                }
            }
            foreach (var g in all)
            {
                foreach (var c in g._components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if ((object)mb != null && !mb._destroyed) Retire(mb);
                }
            }
            Transform parent = go.transform._parent;
            if ((object)parent != null) parent._children.Remove(go.transform);
            foreach (var g in all)
            {
                foreach (var c in g._components) c._destroyed = true;
                g._destroyed = true;
                objects.Remove(g);
            }
        }

        /// <summary>OnDisable / OnDestroy for a behaviour that goes away, and its coroutines and invokes stop.</summary>
        static void Retire(MonoBehaviour mb)
        {
            if (mb._enabledState)
            {
                mb._enabledState = false;
                Send(mb, "OnDisable");
            }
            if (mb._awoken) Send(mb, "OnDestroy");
            StopCoroutines(mb);
            invokes.RemoveAll(i => i.owner == (object)mb);
            behaviours.Remove(mb);
            mb._destroyed = true;
        }

        internal static void DestroyLater(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        #endregion
        #region Frame

        /// <summary>One frame of the player loop; Time has already moved.</summary>
        internal static void Frame()
        {
            // No FixedUpdate phase runs in this frame, while Unity's player loop sends
            // FixedUpdate, on its fixed time step, before Update.
            SceneData.ProcessPending();
            RunStarts();
            foreach (var mb in behaviours.ToArray())
            {
                if (mb._started && mb._enabledState && !mb._destroyed) Send(mb, "Update");
            }
            RunInvokes();
            RunCoroutines(false);
            foreach (var mb in behaviours.ToArray())
            {
                if (mb._started && mb._enabledState && !mb._destroyed) Send(mb, "LateUpdate");
            }
            RunCoroutines(true);
            RunDestroys();
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (var mb in behaviours.ToArray())
                {
                    if (mb._started || !mb._enabledState || mb._destroyed) continue;
                    mb._started = true;
                    any = true;
                    Send(mb, "Start");
                }
                if (!any) break;
            }
        }

        static void RunInvokes()
        {
            foreach (var entry in invokes.ToArray())
            {
                if (entry.cancelled || Time.time < entry.time) continue;
                if (entry.repeatRate > 0f) entry.time += entry.repeatRate;
                else
                {
                    entry.cancelled = true;
                    invokes.Remove(entry);
                }
                if (entry.owner._destroyed) continue;
                if (!Send(entry.owner, entry.methodName))
                {
                    Debug.LogError("Trying to Invoke method: " + entry.owner.GetType().Name + "." + entry.methodName + " couldn't be called.");
                }
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var runner in coroutines.ToArray())
            {
                if (!runner.done) runner.Advance(endOfFrame);
            }
            coroutines.RemoveAll(r => r.done);
        }

        static void RunDestroys()
        {
            if (destroyQueue.Count == 0) return;
            var due = destroyQueue.FindAll(p => p.Value <= Time.time);
            destroyQueue.RemoveAll(p => p.Value <= Time.time);
            foreach (var pair in due) DestroyNow(pair.Key);
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var r in coroutines)
            {
                if (r.owner == (object)mb) r.Finish();
            }
        }

        #endregion
    }

    /// <summary>A pending Invoke / InvokeRepeating.</summary>
    internal sealed class InvokeEntry
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal float time;
        internal float repeatRate;
        internal bool cancelled;
    }

    /// <summary>A running coroutine: a stack of nested enumerators and what the top one waits for.</summary>
    internal sealed class CoroutineRunner
    {
        enum Wait { NextFrame, Seconds, EndOfFrame, Custom, Routine, Operation }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        internal readonly Coroutine handle = new Coroutine();
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Wait wait;
        object waitFor;
        float resumeAt;
        int waitFrame;
        bool waitSetAtEnd;

        internal CoroutineRunner(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            this.owner = owner;
            this.root = root;
            this.methodName = methodName;
            handle.runner = this;
            stack.Push(root);
        }

        internal void Finish()
        {
            done = true;
            stack.Clear();
        }

        /// <summary>Resumes the coroutine if what it waits for is over (called in the coroutine and end-of-frame phases).</summary>
        internal void Advance(bool endOfFrame)
        {
            if (owner._destroyed || !owner._gameObject.activeInHierarchy)
            {
                Finish();
                return;
            }
            if ((wait == Wait.EndOfFrame) != endOfFrame) return;
            int frame = Time.frameCount;
            if (endOfFrame ? waitFrame == frame && waitSetAtEnd : waitFrame >= frame) return;
            switch (wait)
            {
                case Wait.Seconds:
                    if (Time.time < resumeAt) return;
                    break;
                case Wait.Custom:
                    if (((CustomYieldInstruction)waitFor).keepWaiting) return;
                    break;
                case Wait.Routine:
                    if (!((Coroutine)waitFor).runner.done) return;
                    break;
                case Wait.Operation:
                    if (!((AsyncOperation)waitFor).isDone) return;
                    break;
            }
            Run(endOfFrame);
        }

        /// <summary>Moves the enumerators on until one yields something to wait for.</summary>
        internal void Run(bool atEndOfFrame)
        {
            while (stack.Count > 0 && !done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, owner);
                    Finish();
                    return;
                }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object y = top.Current;
                var nested = y as IEnumerator;
                if (nested != null && !(y is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                SetWait(y, atEndOfFrame);
                return;
            }
            Finish();
            // A coroutine that waited for this one goes on in the same frame, as in Unity.
            foreach (var waiting in World.coroutines.ToArray())
            {
                if (!waiting.done && waiting.wait == Wait.Routine && waiting.waitFor == handle) waiting.Run(atEndOfFrame);
            }
        }

        void SetWait(object y, bool atEndOfFrame)
        {
            waitFor = y;
            waitFrame = Time.frameCount;
            waitSetAtEnd = atEndOfFrame;
            if (y is WaitForSeconds)
            {
                wait = Wait.Seconds;
                resumeAt = Time.time + ((WaitForSeconds)y).m_Seconds;
            }
            else if (y is WaitForEndOfFrame) wait = Wait.EndOfFrame;
            else if (y is CustomYieldInstruction) wait = Wait.Custom;
            else if (y is Coroutine && ((Coroutine)y).runner != null) wait = Wait.Routine;
            else if (y is AsyncOperation) wait = Wait.Operation;
            else wait = Wait.NextFrame;
        }
    }
}
