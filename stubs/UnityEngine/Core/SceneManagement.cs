// Stand-in for UnityEngine.SceneManagement: scenes are built by code registered with UnityEngine.StandIn.Engine.RegisterScene (no scene files).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>A loaded (or loading) scene and the registry of scene builders.</summary>
    internal sealed class SceneData
    {
        static int _nextHandle;
        internal readonly string name;
        internal readonly int handle = ++_nextHandle;
        internal bool loaded;
        internal bool unloaded;

        SceneData(string name)
        {
            this.name = name;
        }

        #region Registry

        sealed class Pending
        {
            internal AsyncOperation operation;
            internal SceneData scene;
            internal LoadSceneMode mode;
            internal bool unload;
        }

        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<Pending> pending = new List<Pending>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static SceneData active;
        static SceneData building;
        static SceneData dontDestroy;

        internal static SceneData DontDestroy
        {
            get { return dontDestroy ?? (dontDestroy = new SceneData("DontDestroyOnLoad") { loaded = true }); }
        }

        internal static void Reset()
        {
            builders.Clear();
            pending.Clear();
            scenes.Clear();
            active = building = dontDestroy = null;
        }

        internal static void Register(string sceneName, Action build)
        {
            builders[sceneName] = build;
        }

        /// <summary>The scene a new GameObject goes to: the one being built, else the active one.</summary>
        internal static SceneData ForNewObject()
        {
            if (building != null) return building;
            if (active == null)
            {
                active = new SceneData("Untitled") { loaded = true };
                scenes.Add(active);
            }
            return active;
        }

        internal static SceneData Find(string sceneName)
        {
            return scenes.Find(s => s.name == sceneName);
        }

        #endregion
        #region Load / unload

        /// <summary>Queues a load for the next frame; null (and an error) when no builder has that name.</summary>
        internal static AsyncOperation QueueLoad(string sceneName, LoadSceneMode mode)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var scene = new SceneData(sceneName);
            scenes.Add(scene);
            var op = new AsyncOperation();
            pending.Add(new Pending { operation = op, scene = scene, mode = mode });
            return op;
        }

        internal static AsyncOperation QueueUnload(SceneData scene)
        {
            if (scene == null || scene.unloaded) return null;
            var op = new AsyncOperation();
            pending.Add(new Pending { operation = op, scene = scene, unload = true });
            return op;
        }

        /// <summary>Runs the queued loads and unloads (start of each frame); a load waits while allowSceneActivation is false.</summary>
        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                Pending p = pending[0];
                if (!p.unload && !p.operation.allowSceneActivation)
                {
                    p.operation.progress = 0.9f;
                    return;
                }
                pending.RemoveAt(0);
                if (p.unload) Unload(p.scene);
                else Build(p.scene, p.mode);
                p.operation.Complete();
            }
        }

        /// <summary>Loads the scene now: runs its builder, then wakes the objects it made.</summary>
        internal static void LoadNow(string sceneName, LoadSceneMode mode)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            var scene = new SceneData(sceneName);
            scenes.Add(scene);
            Build(scene, mode);
        }

        static void Build(SceneData scene, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var other in scenes.ToArray())
                {
                    if (other != scene) Unload(other);
                }
                active = scene;
            }
            else if (active == null) active = scene;
            SceneData previous = building;
            building = scene;
            World.suspend++;
            try
            {
                builders[scene.name]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                World.suspend--;
                building = previous;
            }
            scene.loaded = true;
            foreach (var go in World.objects.ToArray())
            {
                if ((object)go.transform._parent == null && go._scene == scene) World.Sync(go);
            }
        }

        static void Unload(SceneData scene)
        {
            foreach (var go in World.objects.ToArray())
            {
                if (!go._destroyed && (object)go.transform._parent == null && go._scene == scene) World.DestroyNow(go);
            }
            scene.loaded = false;
            scene.unloaded = true;
            scenes.Remove(scene);
            if (active == scene) active = scenes.Count > 0 ? scenes[0] : null;
        }

        #endregion
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly SceneData _data;
        internal Scene(SceneData data) { _data = data; }

        public string name { get { return _data != null ? _data.name : null; } }
        public int handle { get { return _data != null ? _data.handle : 0; } }
        public bool isLoaded { get { return _data != null && _data.loaded; } }
        public bool IsValid() { return _data != null && !_data.unloaded; }

        public static bool operator ==(Scene a, Scene b) { return a._data == b._data; }
        public static bool operator !=(Scene a, Scene b) { return a._data != b._data; }
        public bool Equals(Scene other) { return _data == other._data; }
        public override bool Equals(object other) { return other is Scene && Equals((Scene)other); }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// This stub finds a scene only by its exact name, while Unity's GetSceneByName also
        /// accepts the scene's path, or the last part of a name as shown in the build settings.
        /// </summary>
        public static Scene GetSceneByName(string name) { return new Scene(SceneData.Find(name)); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return SceneData.QueueLoad(sceneName, mode); }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return SceneData.QueueUnload(SceneData.scenes.Find(s => new Scene(s) == scene)); }
    }
}
