// Stand-in for UnityEngine.GameObject: a named holder of components in the Transform hierarchy, living in a scene or a prefab asset.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        /// <summary>The scene of a root object; null for a prefab asset. A child's scene is its root's.</summary>
        internal SceneData _scene;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _scene = World.buildingAsset > 0 ? null : SceneData.ForNewObject();
            // Every new object gets a RectTransform here, while Unity gives a plain Transform
            // unless a RectTransform is added.
            var t = new RectTransform();
            t._gameObject = this;
            transform = t;
            _components.Add(t);
            if (_scene != null) World.objects.Add(this);
            foreach (var type in components) AddComponent(type);
        }

        #region State

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get { return _activeSelf && ((object)transform._parent == null || transform._parent._gameObject.activeInHierarchy); }
        }
        public Scene scene { get { return new Scene(transform.root._gameObject._scene); } }
        public bool CompareTag(string t) { return tag == t; }

        /// <summary>Activates or deactivates the object: OnEnable / OnDisable (and Awake the first time) in its hierarchy.</summary>
        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed) return;
            _activeSelf = value;
            World.Sync(this);
        }

        #endregion
        #region Components

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Adds the component (and the ones it requires); it wakes at once when the object is active.</summary>
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                Type needed = req.m_Type0;
                if (needed != null && !needed.IsAbstract && GetComponent(needed) == null) AddComponent(needed);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            Cloner.InitDefaults(c, 0);
            _components.Add(c);
            World.Sync(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components)
            {
                if (c is T && !c._destroyed) return (T)(object)c;
            }
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in _components)
            {
                if (type.IsInstanceOfType(c) && !c._destroyed) return c;
            }
            return null;
        }

        void AddOwn<T>(List<T> list)
        {
            foreach (var c in _components)
            {
                if (c is T && !c._destroyed) list.Add((T)(object)c);
            }
        }

        void AddInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            AddOwn(list);
            foreach (var child in transform._children) child._gameObject.AddInChildren(list, includeInactive);
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            AddInChildren(list, includeInactive);
            return list.Count > 0 ? list[0] : default(T);
        }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            AddInChildren(list, includeInactive);
            return list.Find(type.IsInstanceOfType);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            AddInChildren(list, includeInactive);
            return list.ToArray();
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            AddInChildren(list, includeInactive);
            return list.FindAll(type.IsInstanceOfType).ToArray();
        }

        #endregion
        #region Messages

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        /// <summary>Calls the method by name on every MonoBehaviour of the object.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in _components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if ((object)mb == null || mb._destroyed) continue;
                bool sent = value != null && World.FindMessage(mb.GetType(), methodName, 1) != null
                    ? World.Send(mb, methodName, value)
                    : World.Send(mb, methodName);
                received |= sent;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        #endregion
        #region Find

        /// <summary>The active scene object of that name (or path "A/B").</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool path = name.Contains("/");
            foreach (var go in World.objects.ToArray())
            {
                if (go._destroyed || !go.activeInHierarchy) continue;
                if (!path)
                {
                    if (go.name == name) return go;
                }
                else if ((object)go.transform._parent == null)
                {
                    string trimmed = name.TrimStart('/');
                    int slash = trimmed.IndexOf('/');
                    if (slash < 0) { if (go.name == trimmed) return go; continue; }
                    if (go.name != trimmed.Substring(0, slash)) continue;
                    Transform t = go.transform.Find(trimmed.Substring(slash + 1));
                    if ((object)t != null && t._gameObject.activeInHierarchy) return t._gameObject;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            var all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // Any tag string is accepted, and an unknown one gives an empty array, while Unity
            // throws for a tag that is not defined in the tag manager.
            return World.objects.FindAll(go => !go._destroyed && go.activeInHierarchy && go.tag == tag).ToArray();
        }

        #endregion
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
