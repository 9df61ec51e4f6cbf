// Stand-in for the Unity player itself: the frame driver that the console player and the tests call (world reset, frames, prefab / scene roots, taps).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    /// <summary>Plays Unity's part: sets up a world, runs frames, builds prefab and scene roots from their root
    /// component type, and delivers the device's events (taps, focus, quit).</summary>
    public static class Engine
    {
        const int MaxFillDepth = 8;
        /// <summary>How many placeholders fill an empty array of views or art: three, the stars of a level.</summary>
        const int PlaceholderCount = 3;

        /// <summary>Raised at the start of Reset: the other stand-ins in stubs/ drop their shared state here (subscribe
        /// from the static constructor of the type that holds it).</summary>
        internal static event Action Resetting;

        static Dictionary<FieldInfo, object> scriptStatics;

        /// <summary>The game's scripts. Each later Reset is a new start of the app: their static fields go back to the
        /// values they held at the first, as in a new process (Unity's domain reload).</summary>
        public static Assembly Scripts
        {
            set
            {
                scriptStatics = scriptStatics ?? value.GetTypes().Where(type => !type.ContainsGenericParameters && !type.Name.Contains("<"))
                    .SelectMany(type => type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(field => !field.IsLiteral && !field.IsInitOnly).ToDictionary(field => field, field => field.GetValue(null));
            }
        }

        /// <summary>A fresh world: no objects, no scenes, no registered prefabs or scenes, Time at zero, Application
        /// back to its defaults (version "1.0", LinuxPlayer, reachable by LAN) with its paths set, PlayerPrefs read from
        /// persistentDataPath/PlayerPrefs.json, Resources read from dataFolder/Resources.</summary>
        public static void Reset(string dataFolder, string persistentDataPath)
        {
            var resetting = Resetting;
            if (resetting != null) resetting();
            foreach (var pair in scriptStatics ?? new Dictionary<FieldInfo, object>()) pair.Key.SetValue(null, pair.Value);
            TMPro.TMP_InputField.focused = null;
            World.Reset();
            SceneData.Reset();
            Time.Reset();
            AssetLoader.Reset(dataFolder);
            Directory.CreateDirectory(persistentDataPath);
            Application.Reset(dataFolder, persistentDataPath);
            PlayerPrefs.Load(persistentDataPath);
        }

        /// <summary>One frame: queued scene loads, pending Starts, Update, Invokes and coroutines, LateUpdate,
        /// end-of-frame coroutines, deferred destroys. Time moves by deltaTime (scaled by Time.timeScale).</summary>
        public static void Step(float deltaTime = 1f / 30f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.unscaledTime += deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            World.Frame();
        }

        /// <summary>Registers the builder of a prefab: Resources.Load(path) builds it once, outside every scene.</summary>
        public static void RegisterPrefab(string resourcesPath, Func<GameObject> build)
        {
            AssetLoader.prefabBuilders[resourcesPath] = build;
        }

        /// <summary>Registers the builder of a scene: SceneManager.LoadScene / LoadSceneAsync run it, and the objects
        /// it creates belong to that scene.</summary>
        public static void RegisterScene(string sceneName, Action build)
        {
            SceneData.Register(sceneName, build);
        }

        /// <summary>Loads the first scene now (Single): its objects get Awake / OnEnable before this returns.</summary>
        public static void LoadScene(string sceneName)
        {
            SceneData.LoadNow(sceneName, LoadSceneMode.Single);
        }

        #region Roots

        /// <summary>Builds an object holding the component and fills its null serialized references, as a prefab or
        /// scene would have them: engine components -> a new child with that component; art (Sprite, Material ...)
        /// -> a blank one; the game's components -> one already in this root that no component of the same type holds
        /// (a prefab's wiring of its parts, e.g. the DataFramework's services; two fields of one component, or of two
        /// components of one type, never share one object), else a new child filled the same way; an abstract game
        /// type -> none (the set-up adds the subclass its prefab holds); a prefab reference (a field named "...Prefab",
        /// which the game only instantiates) -> a root of its own outside every scene, as a prefab asset;
        /// ScriptableObjects -> the asset of that type under Resources, else a new instance; an empty array / list of
        /// an abstract game component type -> one filled child per concrete subclass, of views or art -> three
        /// placeholders. The components that RequireComponent adds are filled too, and the [SerializeField] references
        /// of the engine's own components (Dropdown.itemText). It wakes once filled.</summary>
        public static GameObject BuildRoot(Type rootComponent, string name = null)
        {
            GameObject go;
            var outer = holdings;
            holdings = new List<KeyValuePair<Object, object>>();
            World.suspend++;
            try
            {
                go = new GameObject(name ?? rootComponent.Name);
                go.AddComponent(rootComponent);
                FillObject(go, go, 0);
            }
            finally
            {
                World.suspend--;
                holdings = outer;
            }
            World.Sync(go);
            return go;
        }

        /// <summary>Fills every component of the object, the ones its RequireComponents added too.</summary>
        static void FillObject(GameObject go, GameObject root, int depth)
        {
            foreach (var c in go._components.ToArray()) Fill(c, root, depth);
        }

        /// <summary>The root's objects held by a field, with the component that holds each: two fields of one component,
        /// or of two components of one type (the play popup's three boosts), never share one object.</summary>
        static List<KeyValuePair<Object, object>> holdings = new List<KeyValuePair<Object, object>>();

        static void Fill(object target, GameObject root, int depth)
        {
            var holder = target as Component;
            bool engine = target.GetType().Assembly == typeof(Object).Assembly;
            foreach (var f in Cloner.SerializedFields(target.GetType()))
            {
                object value = f.GetValue(target);
                Type t = f.FieldType;
                if (engine && !f.IsDefined(typeof(SerializeField), false)) continue;
                if (typeof(Object).IsAssignableFrom(t))
                {
                    Object filled = (Object)value;
                    if (!filled)
                    {
                        // A prefab's reference to itself (FTUEElement.prefab) is that component.
                        filled = t.Assembly != typeof(Object).Assembly && t.IsInstanceOfType(holder) ? holder : IsPrefabField(f.Name)
                            ? FillPrefab(t, f.Name, depth) : FillReference(t, f.Name, target, root, depth);
                        if ((object)filled == null) continue;
                        f.SetValue(target, filled);
                    }
                    holdings.Add(new KeyValuePair<Object, object>(filled, target));
                }
                else if (value != null && Cloner.IsSerializableClass(t) && depth < MaxFillDepth && t.Assembly != typeof(Object).Assembly)
                {
                    Fill(value, root, depth + 1);
                }
                else if (depth < MaxFillDepth && IsEmptyCollection(value))
                {
                    FillCollection(target, f, holder, root, depth);
                }
            }
        }

        /// <summary>A prefab reference: a field the game only instantiates, named so ("itemPrefab", "prefab", "buttonPrefabs").</summary>
        static bool IsPrefabField(string fieldName)
        {
            return fieldName.EndsWith("prefab", StringComparison.OrdinalIgnoreCase) || fieldName.EndsWith("prefabs", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A prefab asset for the reference: a root of its own, outside every scene (never awoken, never
        /// found, not a child of what refers to it), filled as a root.</summary>
        static Object FillPrefab(Type t, string fieldName, int depth)
        {
            if (AssetLoader.IsPlaceholderType(t) || typeof(ScriptableObject).IsAssignableFrom(t)) return FillReference(t, fieldName, null, null, depth);
            if (depth >= MaxFillDepth || t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t) || Concrete(t) == null) return null;
            var outer = holdings;
            holdings = new List<KeyValuePair<Object, object>>();
            World.buildingAsset++;
            try
            {
                var prefab = new GameObject(fieldName);
                Component c = t == typeof(GameObject) ? null : prefab.AddComponent(Concrete(t));
                FillObject(prefab, prefab, depth + 1);
                return (object)c != null ? c : (Object)prefab;
            }
            finally
            {
                World.buildingAsset--;
                holdings = outer;
            }
        }

        static bool IsEmptyCollection(object value)
        {
            var list = value as System.Collections.IList;
            return list != null && list.Count == 0;
        }

        /// <summary>Fills an empty array / list as the scene would hold it: of an abstract game component type, one
        /// filled child per concrete subclass (e.g. the power-ups of the in-level bar); of an engine component, GameObject
        /// or art type, PlaceholderCount new children / blank assets (so parallel arrays, such as the stars of a
        /// level and their sprites, stay equal). Other collections stay empty.</summary>
        static void FillCollection(object target, System.Reflection.FieldInfo f, Component holder, GameObject root, int depth)
        {
            Type t = f.FieldType;
            Type element = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (element == null || !typeof(Object).IsAssignableFrom(element)) return;
            bool engine = element.Assembly == typeof(Object).Assembly;
            var items = new List<Object>();
            if (!engine && element.IsAbstract && typeof(Component).IsAssignableFrom(element))
            {
                foreach (Type concrete in element.Assembly.GetTypes().Where(x => !x.IsAbstract && element.IsAssignableFrom(x) && !x.ContainsGenericParameters)
                    .OrderBy(x => x.Name, StringComparer.Ordinal))
                {
                    Component c = root.GetComponentsInChildren(concrete, true).FirstOrDefault(x => x.GetType() == concrete);
                    if ((object)c == null)
                    {
                        var child = new GameObject(concrete.Name);
                        child.transform.SetParent((object)holder != null ? holder.transform : root.transform, false);
                        c = child.AddComponent(concrete);
                        FillObject(child, root, depth + 1);
                    }
                    items.Add(c);
                }
            }
            else if (engine && (element == typeof(GameObject) || typeof(Component).IsAssignableFrom(element) || AssetLoader.IsPlaceholderType(element)))
            {
                for (int i = 0; i < PlaceholderCount; i++)
                {
                    Object item = IsPrefabField(f.Name) ? FillPrefab(element, f.Name + i, depth) : FillReference(element, f.Name + i, holder, root, depth);
                    if ((object)item != null) items.Add(item);
                }
            }
            if (items.Count == 0) return;
            if (t.IsArray)
            {
                var array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                f.SetValue(target, array);
            }
            else
            {
                var list = (System.Collections.IList)f.GetValue(target);
                foreach (var item in items) list.Add(item);
            }
        }

        static Object FillReference(Type t, string fieldName, object target, GameObject root, int depth)
        {
            var holder = target as Component;
            if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                ScriptableObject asset = AssetLoader.FindScriptableObject(t);
                if ((object)asset != null) return asset;
                Type concrete = Concrete(t);
                return concrete != null ? ScriptableObject.CreateInstance(concrete) : null;
            }
            if (AssetLoader.IsPlaceholderType(t)) return AssetLoader.Placeholder(t, fieldName);
            bool engine = t.Assembly == typeof(Object).Assembly;
            if (!engine && typeof(Component).IsAssignableFrom(t))
            {
                Component existing = root.GetComponentsInChildren(t, true)
                    .FirstOrDefault(x => !holdings.Any(h => ReferenceEquals(h.Key, x) && h.Value.GetType() == target.GetType()));
                if ((object)existing != null) return existing;
            }
            if (depth >= MaxFillDepth) return null;
            var child = new GameObject(fieldName);
            child.transform.SetParent((object)holder != null ? holder.transform : root.transform, false);
            if (t == typeof(GameObject)) return child;
            if (typeof(Transform).IsAssignableFrom(t)) return child.transform;
            if (!typeof(Component).IsAssignableFrom(t)) return null;
            Type type = Concrete(t);
            if (type == null)
            {
                Object.DestroyImmediate(child);
                return null;
            }
            Component c = child.AddComponent(type);
            FillObject(child, root, depth + 1);
            return c;
        }

        /// <summary>The type itself; for an abstract engine one (TMP_Text, Graphic) the stand-in's first concrete view
        /// (by name); for an abstract game type none: the stand-in guesses no subclass.</summary>
        static Type Concrete(Type t)
        {
            if (!t.IsAbstract) return t;
            if (t.Assembly != typeof(Object).Assembly) return null;
            return t.Assembly.GetTypes().Where(x => !x.IsAbstract && t.IsAssignableFrom(x) && !x.ContainsGenericParameters)
                .OrderBy(x => x.Name, StringComparer.Ordinal).FirstOrDefault();
        }

        #endregion
        #region Persistent listeners and animation events

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<UnityEngine.Events.UnityEvent, List<Tuple<Object, string, object[]>>> persistentCalls
            = new System.Runtime.CompilerServices.ConditionalWeakTable<UnityEngine.Events.UnityEvent, List<Tuple<Object, string, object[]>>>();

        /// <summary>Adds a listener as a scene or prefab holds it (set in the editor): Invoke calls the target's method
        /// of that name (private too) with the argument given, if any (a bool, int, float, string or Object, as the
        /// editor offers), and Instantiate copies it with the target and an Object argument remapped into the clone.</summary>
        public static void AddPersistentListener(UnityEngine.Events.UnityEvent unityEvent, Object target, string methodName, params object[] argument)
        {
            persistentCalls.GetOrCreateValue(unityEvent).Add(Tuple.Create(target, methodName, argument));
            unityEvent.AddListener(() => CallPersistent(target, methodName, argument));
        }

        static void CallPersistent(Object target, string methodName, object[] argument)
        {
            if (!target) return;
            System.Reflection.MethodInfo method = null;
            for (Type t = target.GetType(); t != null && method == null; t = t.BaseType)
            {
                method = t.GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic
                    | System.Reflection.BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == argument.Length);
            }
            if (method == null)
            {
                Debug.LogError("Persistent listener " + target.GetType().Name + "." + methodName + " was not found.");
                return;
            }
            try
            {
                method.Invoke(target, argument);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
            }
        }

        /// <summary>Adds an animation event as a clip holds it: after SetTrigger(trigger) on the animator, at that time
        /// (scaled game time) the receiver's method (no arguments, private too) is called; Instantiate copies it with
        /// the receiver remapped.</summary>
        public static void AddAnimationEvent(Animator animator, string trigger, float time, Component receiver, string methodName)
        {
            animator.AddEvent(trigger, time, (MonoBehaviour)receiver, methodName);
        }

        /// <summary>Instantiate: the persistent listeners of a copied event go to the copy, targets remapped.</summary>
        internal static void CopyPersistentListeners(object source, object copy, Func<Object, Object> remap)
        {
            var from = source as UnityEngine.Events.UnityEvent;
            var to = copy as UnityEngine.Events.UnityEvent;
            List<Tuple<Object, string, object[]>> calls;
            if (from == null || to == null || ReferenceEquals(from, to) || !persistentCalls.TryGetValue(from, out calls)) return;
            foreach (var call in calls) AddPersistentListener(to, remap(call.Item1), call.Item2, call.Item3.Select(a => a is Object ? remap((Object)a) : a).ToArray());
        }

        #endregion
        #region Device

        /// <summary>The device's touch on the active object of that name (or path "A/B"): pointer down / up / click to
        /// its handlers (the nearest object up the hierarchy that has them, as Unity's event system does) and
        /// OnMouseDown / OnMouseUp / OnMouseUpAsButton to its own components. "NAME#N" is the N-th of several active
        /// objects of that name, in the order they were made (the rows of a list). False when no such active object.</summary>
        public static bool Tap(string objectName)
        {
            int hash = objectName.LastIndexOf('#');
            int index;
            GameObject target = hash > 0 && int.TryParse(objectName.Substring(hash + 1), out index)
                ? World.objects.Where(go => !go._destroyed && go.activeInHierarchy && NameMatches(go, objectName.Substring(0, hash))).ElementAtOrDefault(index - 1)
                : FindTappable(objectName);
            if ((object)target == null) return false;
            var data = new PointerEventData(null) { pointerPress = target };
            Execute<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Execute<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            Execute<IPointerClickHandler>(target, h => h.OnPointerClick(data));
            foreach (var c in target._components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if ((object)mb == null || mb._destroyed || !mb.isActiveAndEnabled) continue;
                World.Send(mb, "OnMouseDown");
                World.Send(mb, "OnMouseUp");
                World.Send(mb, "OnMouseUpAsButton");
            }
            return true;
        }

        /// <summary>The device's keyboard: the text typed into the input field last activated, while it can be edited,
        /// then done (its onEndEdit). False when no field is focused.</summary>
        public static bool Type(string text)
        {
            var field = TMPro.TMP_InputField.focused;
            if (!field || !field.isActiveAndEnabled || !field.IsInteractable()) return false;
            TMPro.TMP_InputField.focused = null;
            field.text = text;
            field.onEndEdit.Invoke(text);
            return true;
        }

        static GameObject FindTappable(string objectName)
        {
            GameObject found = null;
            bool foundHandles = false;
            foreach (var go in World.objects)
            {
                if (go._destroyed || !go.activeInHierarchy || !NameMatches(go, objectName)) continue;
                bool handles = go._components.Any(c => c is IEventSystemHandler || c is MonoBehaviour
                    && (World.FindMessage(c.GetType(), "OnMouseDown", 0) != null || World.FindMessage(c.GetType(), "OnMouseUpAsButton", 0) != null));
                if (handles || !foundHandles)
                {
                    found = go;
                    foundHandles |= handles;
                }
            }
            return found;
        }

        static bool NameMatches(GameObject go, string path)
        {
            string[] parts = path.Split('/');
            Transform t = go.transform;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if ((object)t == null || t.name != parts[i]) return false;
                t = t._parent;
            }
            return true;
        }

        static void Execute<T>(GameObject target, Action<T> send) where T : class, IEventSystemHandler
        {
            for (Transform t = target.transform; (object)t != null; t = t._parent)
            {
                var handlers = t._gameObject._components.OfType<T>()
                    .Where(h => !(h is Behaviour) || ((Behaviour)(object)h).isActiveAndEnabled).ToArray();
                if (handlers.Length == 0) continue;
                foreach (var h in handlers)
                {
                    try
                    {
                        send(h);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                return;
            }
        }

        /// <summary>The application gains or loses focus: OnApplicationFocus(bool) to every active behaviour.</summary>
        public static void Focus(bool hasFocus)
        {
            Application.isFocused = hasFocus;
            World.Broadcast("OnApplicationFocus", hasFocus);
        }

        /// <summary>The application quits: OnApplicationQuit to every active behaviour, then every object goes
        /// (OnDisable / OnDestroy), then PlayerPrefs are saved.</summary>
        public static void Quit()
        {
            World.Broadcast("OnApplicationQuit");
            Application.RaiseQuitting();
            foreach (var go in World.objects.ToArray())
            {
                if (!go._destroyed && (object)go.transform._parent == null) Object.DestroyImmediate(go);
            }
            PlayerPrefs.Save();
        }

        #endregion
    }
}
