// Stand-in for Unity's asset loading: Resources and AssetBundles read from folders (or zips) of plain data files; ScriptableObjects from JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using LitJson;

namespace UnityEngine
{
    /// <summary>A set of plain data files: a folder, or a zip (an asset bundle file).</summary>
    internal sealed class AssetFiles
    {
        readonly Dictionary<string, Func<byte[]>> files = new Dictionary<string, Func<byte[]>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Relative paths with '/' and their extensions.</summary>
        internal IEnumerable<string> Names { get { return files.Keys; } }

        internal static AssetFiles FromFolder(string folder)
        {
            var set = new AssetFiles();
            if (!Directory.Exists(folder)) return set;
            foreach (var path in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                string p = path;
                set.files[Path.GetRelativePath(folder, path).Replace('\\', '/')] = () => File.ReadAllBytes(p);
            }
            return set;
        }

        internal static AssetFiles FromZip(byte[] zipBytes)
        {
            var set = new AssetFiles();
            using (var zip = new ZipArchive(new MemoryStream(zipBytes), ZipArchiveMode.Read))
            {
                foreach (var entry in zip.Entries)
                {
                    if (entry.FullName.EndsWith("/")) continue;
                    var ms = new MemoryStream();
                    using (var s = entry.Open()) s.CopyTo(ms);
                    byte[] data = ms.ToArray();
                    set.files[entry.FullName.Replace('\\', '/')] = () => data;
                }
            }
            return set;
        }

        internal byte[] Read(string name) { return files[name](); }

        /// <summary>The files whose name without extension is the path (or the path itself when it has the extension).</summary>
        internal List<string> Find(string path)
        {
            path = path.Replace('\\', '/').TrimStart('/');
            var found = new List<string>();
            foreach (var name in files.Keys)
            {
                string ext = Path.GetExtension(name);
                if (string.Equals(name, path, StringComparison.OrdinalIgnoreCase)
                    || ext.Length > 0 && string.Equals(name.Substring(0, name.Length - ext.Length), path, StringComparison.OrdinalIgnoreCase))
                {
                    found.Add(name);
                }
            }
            found.Sort(StringComparer.OrdinalIgnoreCase);
            return found;
        }
    }

    /// <summary>Turns data files into assets: prefabs from registered builders, TextAssets, ScriptableObjects from JSON
    /// (fields by name; "$type" names the class), blank placeholders for art (Sprite, Material, AudioClip ...).</summary>
    internal static class AssetLoader
    {
        static readonly string[] textExtensions = { ".txt", ".json", ".csv", ".bytes", ".xml", ".html", ".htm", ".yaml", ".fnt" };

        internal static string dataFolder;
        internal static AssetFiles resources = new AssetFiles();
        internal static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<AssetFiles, List<Object>> bundleAssets = new Dictionary<AssetFiles, List<Object>>();
        static readonly Dictionary<string, Type> typeByName = new Dictionary<string, Type>();

        internal static void Reset(string folder)
        {
            dataFolder = folder;
            resources = AssetFiles.FromFolder(Path.Combine(folder, "Resources"));
            prefabBuilders.Clear();
            prefabs.Clear();
            cache.Clear();
            bundleAssets.Clear();
            soIndex = null;
        }

        #region Prefabs

        /// <summary>The prefab asset of that path, built once by its registered builder (outside every scene).</summary>
        internal static GameObject Prefab(string path)
        {
            GameObject prefab;
            if (prefabs.TryGetValue(path, out prefab) && prefab) return prefab;
            Func<GameObject> build;
            if (!prefabBuilders.TryGetValue(path, out build)) return null;
            World.buildingAsset++;
            try
            {
                prefab = build();
            }
            finally
            {
                World.buildingAsset--;
            }
            if ((object)prefab != null) prefab.name = Path.GetFileName(path);
            prefabs[path] = prefab;
            return prefab;
        }

        #endregion
        #region Loading

        static bool IsText(string file) { return textExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()); }

        /// <summary>Loads the asset at the path from the file set, as the type asked (Object: whatever the file holds).</summary>
        internal static Object Load(AssetFiles files, string path, Type type, bool isResources)
        {
            if (type == null) type = typeof(Object);
            string key = (isResources ? "R:" : "B" + files.GetHashCode() + ":") + type.FullName + ":" + path.ToLowerInvariant();
            Object cached;
            if (cache.TryGetValue(key, out cached) && cached) return cached;
            Object result = LoadUncached(files, path, type, isResources);
            if ((object)result != null)
            {
                cache[key] = result;
                if (!isResources)
                {
                    List<Object> list;
                    if (!bundleAssets.TryGetValue(files, out list)) bundleAssets[files] = list = new List<Object>();
                    list.Add(result);
                }
            }
            return result;
        }

        /// <summary>The assets loaded so far from the bundle's files.</summary>
        internal static List<Object> LoadedFrom(AssetFiles files)
        {
            List<Object> list;
            return bundleAssets.TryGetValue(files, out list) ? list : new List<Object>();
        }

        static Object LoadUncached(AssetFiles files, string path, Type type, bool isResources)
        {
            bool wantsPrefab = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (wantsPrefab && isResources)
            {
                GameObject prefab = Prefab(path);
                if ((object)prefab != null) return AsType(prefab, type);
            }
            foreach (var file in files.Find(path))
            {
                Object asset = FromFile(files, file, type);
                if ((object)asset != null) return asset;
            }
            return null;
        }

        static Object AsType(GameObject go, Type type)
        {
            if (type == typeof(Object) || type == typeof(GameObject)) return go;
            return go.GetComponent(type);
        }

        static Object FromFile(AssetFiles files, string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".prefab")
            {
                if (type != typeof(Object) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return null;
                // A .prefab file here holds only the path of a registered builder, as text, and
                // that builder makes the prefab. Unity's prefab files hold the serialized objects
                // themselves.
                GameObject prefab = Prefab(System.Text.Encoding.UTF8.GetString(files.Read(file)).Trim());
                return (object)prefab != null ? AsType(prefab, type) : null;
            }
            string fileKey = "F" + files.GetHashCode() + ":" + file.ToLowerInvariant();
            Object cached;
            // In Unity a .json file is always a TextAsset. Here one asked for as Object becomes a
            // ScriptableObject when its "$type" or its file name names such a class, and only
            // otherwise falls through to a TextAsset.
            if (ext == ".json" && (type == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(type)))
            {
                if (cache.TryGetValue(fileKey + ":so", out cached) && cached) return type.IsInstanceOfType(cached) ? cached : null;
                string json = System.Text.Encoding.UTF8.GetString(files.Read(file));
                JsonData data = JsonMapper.ToObject(json);
                Type soType = AssetType(data, name, type);
                if (soType != null)
                {
                    ScriptableObject so = CreateScriptableObject(soType, data, name, files);
                    cache[fileKey + ":so"] = so;
                    return so;
                }
                if (type != typeof(Object)) return null;
            }
            if (IsText(file) && (type == typeof(Object) || type == typeof(TextAsset)))
            {
                if (cache.TryGetValue(fileKey + ":text", out cached) && cached) return cached;
                var text = new TextAsset(files.Read(file)) { name = name };
                cache[fileKey + ":text"] = text;
                return text;
            }
            // Art files of any extension give a blank object of the asked type, named after the
            // file, and their bytes are never read. Unity returns the imported texture, material
            // or clip.
            if (type != typeof(Object) && IsPlaceholderType(type)) return Placeholder(type, name);
            return null;
        }

        /// <summary>The ScriptableObject class of a JSON asset: its "$type", else a class named as the file, else the one asked.</summary>
        static Type AssetType(JsonData data, string fileName, Type asked)
        {
            Type t = null;
            if (data.IsObject && data.Keys.Contains("$type")) t = FindType((string)data["$type"]);
            if (t == null) t = FindType(fileName);
            if (t != null && typeof(ScriptableObject).IsAssignableFrom(t) && asked.IsAssignableFrom(t)) return t;
            return asked != typeof(Object) && !asked.IsAbstract && typeof(ScriptableObject).IsAssignableFrom(asked) ? asked : null;
        }

        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Type found;
            if (typeByName.TryGetValue(name, out found)) return found;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(x => x != null).ToArray();
                }
                foreach (var t in types)
                {
                    if (!typeof(Object).IsAssignableFrom(t)) continue;
                    if (t.FullName == name || string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase)) found = t;
                    if (t.FullName == name) break;
                }
                if (found != null && found.FullName == name) break;
            }
            if (found != null) typeByName[name] = found;
            return found;
        }

        /// <summary>Art and other engine assets that the stand-in does not read: a blank object of the type.</summary>
        internal static bool IsPlaceholderType(Type type)
        {
            return typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Object) && type != typeof(GameObject)
                && !typeof(Component).IsAssignableFrom(type) && !typeof(ScriptableObject).IsAssignableFrom(type);
        }

        internal static Object Placeholder(Type type, string name)
        {
            string key = "P:" + type.FullName + ":" + name;
            Object cached;
            if (cache.TryGetValue(key, out cached) && cached) return cached;
            Object blank;
            try
            {
                blank = (Object)Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return null;
            }
            blank.name = name;
            cache[key] = blank;
            return blank;
        }

        static ScriptableObject CreateScriptableObject(Type type, JsonData data, string name, AssetFiles files)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = name;
            JsonFields.Fill(so, data, p => files == resources ? null : files);
            Cloner.InitDefaults(so, 0);
            so.Wake();
            return so;
        }

        /// <summary>Every asset of the type found under the folder (and its subfolders).</summary>
        internal static List<Object> LoadAll(AssetFiles files, string folder, Type type, bool isResources)
        {
            folder = folder.Replace('\\', '/').Trim('/');
            var result = new List<Object>();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var file in files.Names.OrderBy(n => n, StringComparer.OrdinalIgnoreCase))
            {
                if (folder.Length > 0 && !file.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase)) continue;
                string ext = Path.GetExtension(file);
                string path = file.Substring(0, file.Length - ext.Length);
                if (!seen.Add(path)) continue;
                Object asset = Load(files, path, type, isResources);
                if ((object)asset != null && type.IsInstanceOfType(asset)) result.Add(asset);
            }
            return result;
        }

        /// <summary>The ScriptableObject class of each JSON file under Resources (read once per Reset).</summary>
        static List<KeyValuePair<string, Type>> soIndex;

        /// <summary>The ScriptableObject asset of the type in the Resources folder (for a root's empty field), or null.</summary>
        internal static ScriptableObject FindScriptableObject(Type type)
        {
            if (soIndex == null)
            {
                soIndex = new List<KeyValuePair<string, Type>>();
                foreach (var file in resources.Names.OrderBy(n => n, StringComparer.OrdinalIgnoreCase))
                {
                    if (!file.EndsWith(".json", StringComparison.OrdinalIgnoreCase)) continue;
                    JsonData data;
                    try
                    {
                        data = JsonMapper.ToObject(System.Text.Encoding.UTF8.GetString(resources.Read(file)));
                    }
                    catch (JsonException)
                    {
                        continue;
                    }
                    if (!data.IsObject) continue;
                    Type t = null;
                    if (data.Keys.Contains("$type")) t = FindType((string)data["$type"]);
                    if (t == null) t = FindType(Path.GetFileNameWithoutExtension(file));
                    if (t != null && typeof(ScriptableObject).IsAssignableFrom(t)) soIndex.Add(new KeyValuePair<string, Type>(file.Substring(0, file.Length - 5), t));
                }
            }
            foreach (var entry in soIndex)
            {
                if (type.IsAssignableFrom(entry.Value)) return Load(resources, entry.Key, type, true) as ScriptableObject;
            }
            return null;
        }

        #endregion
    }

    /// <summary>Fills an object's serialized fields from JSON: numbers, strings, enums (name or number), arrays, lists,
    /// nested [Serializable] classes and structs as objects; a UnityEngine.Object field as the path of that asset
    /// (a Sprite or other art as any name: a blank one named so).</summary>
    internal static class JsonFields
    {
        internal static void Fill(object target, JsonData data, Func<string, AssetFiles> bundleOf)
        {
            if (data == null || !data.IsObject) return;
            Type type = target.GetType();
            foreach (var f in Cloner.SerializedFields(type))
            {
                JsonData value = Value(data, f);
                if (value == null) continue;
                f.SetValue(target, Convert(value, f.FieldType, bundleOf));
            }
            if (type.Assembly == typeof(Object).Assembly)
            {
                foreach (var p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (p.CanWrite && p.GetIndexParameters().Length == 0 && data.Keys.Contains(p.Name))
                    {
                        p.SetValue(target, Convert(data[p.Name], p.PropertyType, bundleOf));
                    }
                }
            }
            var receiver = target as ISerializationCallbackReceiver;
            if (receiver != null) receiver.OnAfterDeserialize();
        }

        static JsonData Value(JsonData data, FieldInfo f)
        {
            if (data.Keys.Contains(f.Name)) return data[f.Name];
            foreach (Serialization.FormerlySerializedAsAttribute former in f.GetCustomAttributes(typeof(Serialization.FormerlySerializedAsAttribute), false))
            {
                if (data.Keys.Contains(former.oldName)) return data[former.oldName];
            }
            return null;
        }

        internal static object Convert(JsonData j, Type t, Func<string, AssetFiles> bundleOf)
        {
            if (j == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return j.IsString ? (string)j : j.ToJson();
            if (t.IsEnum)
            {
                if (j.IsString) return Enum.Parse(t, (string)j, true);
                return Enum.ToObject(t, j.IsLong ? (long)j : (int)j);
            }
            if (t == typeof(bool)) return j.IsBoolean ? (bool)j : j.IsString ? bool.Parse((string)j) : (int)j != 0;
            if (t.IsPrimitive || t == typeof(decimal))
            {
                object raw = j.IsInt ? (int)j : j.IsLong ? (long)j : j.IsDouble ? (double)j : j.IsString ? (object)(string)j : 0;
                return System.Convert.ChangeType(raw, t, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(t)) return Asset(j, t, bundleOf);
            if (t.IsArray)
            {
                Type element = t.GetElementType();
                int n = j.IsArray ? j.Count : 0;
                var array = Array.CreateInstance(element, n);
                for (int i = 0; i < n; i++) array.SetValue(Convert(j[i], element, bundleOf), i);
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(t);
                if (j.IsArray)
                {
                    for (int i = 0; i < j.Count; i++) list.Add(Convert(j[i], element, bundleOf));
                }
                return list;
            }
            if (!j.IsObject) return t.IsValueType ? Activator.CreateInstance(t) : null;
            object instance = Activator.CreateInstance(t, true);
            Fill(instance, j, bundleOf);
            return instance;
        }

        static Object Asset(JsonData j, Type t, Func<string, AssetFiles> bundleOf)
        {
            if (j.IsObject && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract)
            {
                var so = (ScriptableObject)Activator.CreateInstance(t, true);
                Fill(so, j, bundleOf);
                Cloner.InitDefaults(so, 0);
                so.Wake();
                return so;
            }
            if (!j.IsString) return null;
            string path = (string)j;
            if (path.Length == 0) return null;
            AssetFiles bundle = bundleOf(path);
            Object asset = bundle != null ? AssetLoader.Load(bundle, path, t, false) : null;
            if ((object)asset == null) asset = AssetLoader.Load(AssetLoader.resources, path, t, true);
            if ((object)asset == null && AssetLoader.IsPlaceholderType(t)) asset = AssetLoader.Placeholder(t, Path.GetFileName(path));
            if ((object)asset == null) Debug.LogWarning("Asset '" + path + "' (" + t.Name + ") was not found.");
            return asset;
        }
    }

    /// <summary>Text or binary data read from a file.</summary>
    public class TextAsset : Object
    {
        readonly byte[] _bytes;

        /// <summary>A blank one (for an empty TextAsset field of a built root).</summary>
        TextAsset() : this("") { }
        public TextAsset(string text) { _bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }

        public string text
        {
            get
            {
                int start = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return System.Text.Encoding.UTF8.GetString(_bytes, start, _bytes.Length - start);
            }
        }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        /// <summary>
        /// Paths resolve against the files under the Resources subfolder of the data folder, or
        /// against a registered prefab builder, and the asked type decides how a file is turned
        /// into an asset. Unity loads assets that were imported from Resources folders.
        /// </summary>
        public static Object Load(string path) { return AssetLoader.Load(AssetLoader.resources, path, typeof(Object), true); }
        public static Object Load(string path, Type systemTypeInstance) { return AssetLoader.Load(AssetLoader.resources, path, systemTypeInstance, true); }
        public static T Load<T>(string path) where T : Object { return AssetLoader.Load(AssetLoader.resources, path, typeof(T), true) as T; }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            // Only files inside the folder match, since each must start with the folder and a '/'.
            // A path naming a single file therefore gives an empty array, while Unity returns that
            // file's asset. One asset is taken per path without its extension, in name order.
            return AssetLoader.LoadAll(AssetLoader.resources, path, typeof(T), true).Cast<T>().ToArray();
        }

        /// <summary>Nothing is held beyond what is referenced, so this only completes.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>A bundle is a folder, or a zip file, of the same plain data files as Resources; its asset names are
    /// the files' relative paths in lower case.</summary>
    public class AssetBundle : Object
    {
        AssetFiles _files;

        public static AssetBundle LoadFromFile(string path)
        {
            AssetFiles files = null;
            try
            {
                // Unity opens only bundle files. Here a directory is also accepted and read as a
                // bundle, and any other file must be a zip archive.
                if (Directory.Exists(path)) files = AssetFiles.FromFolder(path);
                else if (File.Exists(path)) files = AssetFiles.FromZip(File.ReadAllBytes(path));
            }
            catch (InvalidDataException)
            {
                files = null;
            }
            if (files == null)
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return Open(files, Path.GetFileName(path.TrimEnd('/', '\\')));
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            // The bundle is loaded synchronously, before the request is returned. Unity's
            // LoadFromFileAsync loads in the background and the request finishes on a later frame.
            var request = new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
            request.Complete();
            return request;
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            try
            {
                // The bytes must be a zip of data files, not a Unity bundle. Such a bundle is
                // always named "memory".
                return Open(AssetFiles.FromZip(binary), "memory");
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
                return null;
            }
        }

        static AssetBundle Open(AssetFiles files, string bundleName)
        {
            var bundle = new AssetBundle { _files = files, name = bundleName };
            return bundle;
        }

        /// <summary>
        /// The names are the files' paths relative to the bundle root, in lower case and sorted,
        /// for example "items/sword.json". Unity's names are the asset paths given when the bundle
        /// was built.
        /// </summary>
        public string[] GetAllAssetNames() { return _files.Names.Select(n => n.ToLowerInvariant()).OrderBy(n => n).ToArray(); }

        public T LoadAsset<T>(string assetName) where T : Object { return LoadAsset(assetName, typeof(T)) as T; }
        public Object LoadAsset(string assetName, Type type)
        {
            var files = _files;
            Object asset = AssetLoader.Load(files, assetName, type, false);
            if ((object)asset == null)
            {
                string match = files.Names.FirstOrDefault(n => string.Equals(Path.GetFileNameWithoutExtension(n), assetName, StringComparison.OrdinalIgnoreCase));
                if (match != null) asset = AssetLoader.Load(files, match, type, false);
            }
            return asset;
        }

        public AssetBundleRequest LoadAssetAsync(string assetName) { return LoadAssetAsync(assetName, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync(string assetName, Type type)
        {
            // As with LoadFromFileAsync, the asset is loaded at once and the request is finished
            // before it is returned. Unity finishes such a request on a later frame.
            var asset = LoadAsset(assetName, type);
            var request = new AssetBundleRequest { asset = asset };
            request.Complete();
            return request;
        }

        /// <summary>Unload(true) also destroys the assets taken from the bundle.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (var asset in AssetLoader.LoadedFrom(_files)) DestroyImmediate(asset);
            }
            _destroyed = true;
        }
    }
}
