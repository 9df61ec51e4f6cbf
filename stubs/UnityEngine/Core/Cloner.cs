// Stand-in for Unity's serialization copy behind Instantiate: a deep clone of a GameObject hierarchy with its components' serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Copies objects field by field as Unity's serializer would: public and [SerializeField] fields of the game's
    /// types, every field of the engine's own types; references to objects inside the copied hierarchy point at the copies.</summary>
    internal static class Cloner
    {
        /// <summary>
        /// Here, nested values are cut off after 7 levels, and each array or list level counts as
        /// one level. Unity's serializer allows 10 levels of nested serializable classes.
        /// </summary>
        const int MaxDepth = 7;
        /// <summary>Returned by CopyValue for a value Unity does not serialize: the copy keeps its own.</summary>
        static readonly object Keep = new object();
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        sealed class RefComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }

        internal static Object Clone(Object original, Transform parent, bool worldSpace)
        {
            if ((object)original == null || original._destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var go = original as GameObject;
            var component = original as Component;
            if ((object)go == null && (object)component != null) go = component._gameObject;
            if ((object)go == null)
            {
                var so = original as ScriptableObject;
                if ((object)so == null) return original.CloneAsset();
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<object, object>(new RefComparer()), 0);
                copy.name = so.name + "(Clone)";
                copy.Wake();
                return copy;
            }

            var map = new Dictionary<object, object>(new RefComparer());
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone;
            World.suspend++;
            try
            {
                clone = CloneObject(go, map, pairs);
                foreach (var pair in pairs) CopyFields(pair.Key, pair.Value, map, 0);
                clone.name = go.name + "(Clone)";
                if ((object)parent != null)
                {
                    clone.transform.SetParent(parent, false);
                    if (worldSpace)
                    {
                        clone.transform.position = go.transform.position;
                        clone.transform.rotation = go.transform.rotation;
                    }
                }
            }
            finally
            {
                World.suspend--;
            }
            World.Sync(clone);
            return (object)component != null ? (Object)map[component] : clone;
        }

        static GameObject CloneObject(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy._activeSelf = source._activeSelf;
            map[source] = copy;
            foreach (var c in source._components)
            {
                if (c._destroyed) continue;
                Component cc;
                if (c is Transform) cc = copy.transform;
                else
                {
                    cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    cc._gameObject = copy;
                    copy._components.Add(cc);
                }
                var b = c as Behaviour;
                if ((object)b != null) ((Behaviour)cc)._enabled = b._enabled;
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (var child in source.transform._children)
            {
                GameObject childCopy = CloneObject(child._gameObject, map, pairs);
                childCopy.transform._parent = copy.transform;
                copy.transform._children.Add(childCopy.transform);
            }
            return copy;
        }

        #region Fields

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        /// <summary>The fields Unity would serialize for an object of the type (the engine's base classes left out).</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (fieldCache.TryGetValue(type, out fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (IsEngineType(t) || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
                }
            }
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        /// <summary>Unity never leaves a serialized string, array, list or [Serializable] class field null: a new
        /// component or asset gets "" / empty / a new instance there (the game's own types; the engine's set their own).</summary>
        internal static void InitDefaults(object target, int depth)
        {
            if (IsEngineType(target.GetType()) || depth >= MaxDepth) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                object current = f.GetValue(target);
                if (current != null)
                {
                    InitNested(current, depth);
                    continue;
                }
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (IsSerializableClass(t))
                {
                    object value;
                    try
                    {
                        value = Activator.CreateInstance(t, true);
                    }
                    catch (MissingMethodException)
                    {
                        continue;
                    }
                    f.SetValue(target, value);
                    InitDefaults(value, depth + 1);
                }
            }
        }

        /// <summary>Defaults inside a [Serializable] class instance a field already holds, or inside the elements of an
        /// array / list of such.</summary>
        static void InitNested(object value, int depth)
        {
            if (IsSerializableClass(value.GetType()))
            {
                InitDefaults(value, depth + 1);
                return;
            }
            var list = value as IList;
            if (list == null) return;
            foreach (var item in list)
            {
                if (item != null && IsSerializableClass(item.GetType())) InitDefaults(item, depth + 1);
            }
        }

        /// <summary>A plain class Unity serializes inline: [Serializable], concrete, not generic, no engine object, no delegate.</summary>
        internal static bool IsSerializableClass(Type t)
        {
            // Generic classes are never treated as inline here, so this stub neither defaults a
            // field of a closed generic [Serializable] class nor copies it (CopyValue returns Keep
            // for such a value). Unity does serialize fields of concrete generic serializable
            // types.
            return t.IsClass && !t.IsArray && t.IsSerializable && !t.IsAbstract && !t.IsGenericType && t != typeof(string)
                && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            var receiver = source as ISerializationCallbackReceiver;
            if (receiver != null) receiver.OnBeforeSerialize();
            foreach (var f in SerializedFields(source.GetType()))
            {
                object original = f.GetValue(source);
                object value = CopyValue(original, f.FieldType, map, depth);
                if (value != Keep) f.SetValue(target, value);
                if (original is Events.UnityEvent)
                {
                    StandIn.Engine.CopyPersistentListeners(original, f.GetValue(target), o =>
                    {
                        object mapped;
                        return (object)o != null && map.TryGetValue(o, out mapped) ? (Object)mapped : o;
                    });
                }
            }
            receiver = target as ISerializationCallbackReceiver;
            if (receiver != null) receiver.OnAfterDeserialize();
        }

        static object CopyValue(object value, Type type, Dictionary<object, object> map, int depth)
        {
            if (value == null) return null;
            var obj = value as Object;
            if ((object)obj != null)
            {
                object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
            if (depth >= MaxDepth) return Keep;
            if (t.IsArray)
            {
                var source = (Array)value;
                Type element = t.GetElementType();
                var copy = Array.CreateInstance(element, source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    object v = CopyValue(source.GetValue(i), element, map, depth + 1);
                    if (v == Keep) return Keep;
                    copy.SetValue(v, i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = t.GetGenericArguments()[0];
                if (typeof(Delegate).IsAssignableFrom(element)) return Keep;
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value)
                {
                    object v = CopyValue(item, element, map, depth + 1);
                    if (v == Keep) return Keep;
                    copy.Add(v);
                }
                return copy;
            }
            // This stub copies a struct of the game's own types field by field even when it lacks
            // [Serializable]. Unity serializes only custom structs marked [Serializable], so in
            // Unity such a field keeps the clone's own value.
            if (t.IsValueType)
            {
                if (IsEngineType(t)) return value;
                object boxed = Activator.CreateInstance(t);
                CopyFields(value, boxed, map, depth + 1);
                return boxed;
            }
            if (!t.IsSerializable || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t.IsGenericType && !IsEngineType(t)) return Keep;
            object instance;
            try
            {
                instance = Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                instance = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
            }
            CopyFields(value, instance, map, depth + 1);
            return instance;
        }

        #endregion
    }
}
