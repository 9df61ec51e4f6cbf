// The player's set-up: what the Unity project would hold besides the code (data folders, the prefab and
// scene roots by their names), shared by the console start (Program) and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Belrino.Mahjong;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Sets up the engine stand-in the way the game's Unity project does: the first scene, the
    /// "DataFramework" and "FTUEManager" prefabs, "MenuScene" and "MahjongScene", the popup prefabs and
    /// the data folder.
    /// </summary>
    public static partial class Startup
    {
        /// <summary>The first scene of the build.</summary>
        public const string FirstScene = "TitleScene";

        /// <summary>The game's type of that name in its namespace Belrino.Mahjong (the tables name them so).</summary>
        static Type GameType(string name)
        {
            return typeof(DataFramework).Assembly.GetType("Belrino.Mahjong." + name, true);
        }

        /// <summary>A fresh world over the data folder, saving under saveFolder.</summary>
        public static void Setup(string dataFolder, string saveFolder)
        {
            Engine.Scripts = typeof(DataFramework).Assembly;
            Engine.Reset(dataFolder, saveFolder);
            // The game is built for Android phones; the device stand-in plays one.
            Application.platform = RuntimePlatform.Android;
            CacheConfiguration(dataFolder);

            Prefab("DataFramework", typeof(DataFramework), BackButtonOrder);
            Prefab("FTUEManager", typeof(FTUEManager));
            Prefab("PopupManager", typeof(PopupManager));
            Prefab("AudioController", typeof(AudioController));
            foreach (var popup in Popups)
            {
                string[] pair = popup.Split('=');
                Prefab("Popups/" + pair[0], GameType(pair[1]), PopupButtons);
            }
            // Each world of the Worlds data: its city sign, its bundle's city map with its levels and its game background.
            var worlds = LitJson.JsonMapper.ToObject(File.ReadAllText(Path.Combine(dataFolder, "Resources", "Worlds.json")))["worlds"];
            for (int i = 0; i < worlds.Count; i++)
            {
                string world = (string)worlds[i]["worldName"];
                int levels = (int)worlds[i]["levelCount"];
                Prefab("CitySign_" + world, typeof(CitySign));
                Engine.RegisterPrefab(world + "_levels", () => CityMap(world + "_levels", levels));
                Engine.RegisterPrefab(world + "_gamebackground", () => new GameObject(world + "_gamebackground"));
            }
            Prefab("TimedOffers/TimedOfferButton", typeof(InterfaceSideButton), prefab => prefab.AddComponent<Button>());
            Scene(FirstScene, typeof(AnalyticsNativeEventCatcher), typeof(GameLoadingBehaviour));
            Engine.RegisterScene("MenuScene", MenuScene);
            Engine.RegisterScene("MahjongScene", GameScene);
        }

        /// <summary>The value of the component's serialized field.</summary>
        static object Field(Component component, string field)
        {
            return FieldInfo(component, field).GetValue(component);
        }

        static void SetField(Component component, string field, object value)
        {
            FieldInfo(component, field).SetValue(component, value);
        }

        static FieldInfo FieldInfo(Component component, string field)
        {
            for (var type = component.GetType(); ; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (info != null)
                {
                    return info;
                }
            }
        }

        /// <summary>
        /// A button's persistent listener, as the scene or prefab holds it: the component's method by name, with the
        /// argument the listener holds, if any.
        /// </summary>
        static void OnClick(GameObject go, Component target, string method, params object[] argument)
        {
            var button = go.GetComponent<Button>() ?? go.AddComponent<Button>();
            Engine.AddPersistentListener(button.onClick, target, method, argument);
        }

        /// <summary>
        /// The game configuration, the tile-set event and the localization ship as plain data files and reach the game
        /// as ones delivered earlier by the server do: through the PlayerPrefs cache, for this client's version, and the
        /// localization file cached in the persistent data.
        /// </summary>
        static void CacheConfiguration(string dataFolder)
        {
            string path = Path.Combine(dataFolder, "GameConfiguration.json");
            string json = File.ReadAllText(path);
            var data = LitJson.JsonMapper.ToObject(json);
            Application.version = (string)data["gameVersion"];
            if (!PlayerPrefs.HasKey("GameConfiguration"))
            {
                PlayerPrefs.SetString("GameConfiguration", json);
                PlayerPrefs.SetString("TileSetEventConfiguration", File.ReadAllText(Path.Combine(dataFolder, "TileSetEventConfiguration.json")));
                PlayerPrefs.SetString("gameVersion", Application.version);
            }
            string localization = Path.Combine(Application.persistentDataPath, "Localization.csv");
            if (!File.Exists(localization))
            {
                File.Copy(Path.Combine(dataFolder, "Localization.csv"), localization);
            }
        }

        static void Prefab(string path, Type type, Action<GameObject> serialized = null)
        {
            Engine.RegisterPrefab(path, () =>
            {
                var prefab = Engine.BuildRoot(type, path);
                Layout(prefab);
                // A prefab holds no object of a scene: the city map it would refer to is not there.
                foreach (var map in prefab.GetComponentsInChildren<LevelMapBehaviour>(true))
                {
                    UnityEngine.Object.DestroyImmediate(map.gameObject);
                }
                if (serialized != null)
                {
                    serialized(prefab);
                }
                return prefab;
            });
        }

        /// <summary>
        /// The DataFramework prefab's back button manager asks the listeners in the scenes' order, the top first: the
        /// ads and popups, the level, the title over the maps, the city map over the world map.
        /// </summary>
        static void BackButtonOrder(GameObject prefab)
        {
            var manager = prefab.GetComponentInChildren(typeof(GoogleBackButtonManager), true);
            var listeners = new[]
            {
                BackButtonListener.AdmobInterstitial, BackButtonListener.AdmobRewarded, BackButtonListener.Popupmanager,
                BackButtonListener.GameController, BackButtonListener.TitleScreen, BackButtonListener.LevelMap, BackButtonListener.WorldMap
            };
            SetField(manager, "listeners", listeners);
        }

        static void Scene(string name, params Type[] rootTypes)
        {
            Engine.RegisterScene(name, () =>
            {
                MainCamera();
                foreach (var rootType in rootTypes)
                {
                    Layout(Engine.BuildRoot(rootType));
                }
            });
        }

        /// <summary>The screen the game says it shows (its ScreenObserver), with the popups open over it.</summary>
        public static string Screen()
        {
            var instance = DataFramework.Instance;
            string screen = instance == null || instance.ScreenObserver == null ? "none" : instance.ScreenObserver.Current.ToString();
            var manager = UnityEngine.Object.FindObjectOfType<PopupManager>();
            string names = manager == null ? null : manager.GetStackedPopupNames();
            return names == null ? screen : screen + " [" + names + "]";
        }

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds; t += 1f / 30f)
            {
                Engine.Step();
            }
        }

        /// <summary>The tap name of the device's back key.</summary>
        public const string BackKey = "BackKey";

        /// <summary>The tap name's prefix of the device's keyboard: "Keyboard:TEXT" types TEXT into the focused field.</summary>
        public const string Keyboard = "Keyboard:";

        /// <summary>
        /// Runs frames until the named object is there (a button: until it can be pressed), taps it, and lets the
        /// game answer. BackKey presses the device's back key; Keyboard:TEXT types on its keyboard.
        /// </summary>
        public static bool TapWhenThere(string name, float waitSeconds = 30f)
        {
            if (name.StartsWith(Keyboard))
            {
                bool typed = Engine.Type(name.Substring(Keyboard.Length));
                Run(2f);
                return typed;
            }
            if (name == BackKey)
            {
                Input.KeysDown.Add(KeyCode.Escape);
                Engine.Step();
                Input.KeysDown.Clear();
                Run(2f);
                return true;
            }
            for (float t = 0; t < waitSeconds; t += 1f / 30f)
            {
                if (Pressable(name) && Engine.Tap(name))
                {
                    Run(2f);
                    return true;
                }
                Engine.Step();
            }
            return false;
        }

        /// <summary>False while the buttons of that name (or path "A/B") are there but none can be pressed (or hit) yet.</summary>
        static bool Pressable(string name)
        {
            bool found = false;
            foreach (var button in UnityEngine.Object.FindObjectsOfType<Selectable>())
            {
                Transform t = button.transform;
                string[] parts = name.Split('#')[0].Split('/');
                int i = parts.Length - 1;
                for (; i >= 0 && t != null && t.name == parts[i]; i--)
                {
                    t = t.parent;
                }
                if (i < 0)
                {
                    // A button whose graphic takes no raycast (e.g. a close held back until an animation ends) gets no tap.
                    if (button.isActiveAndEnabled && button.IsInteractable() && (button.targetGraphic == null || button.targetGraphic.raycastTarget))
                    {
                        return true;
                    }
                    found = true;
                }
            }
            return !found;
        }
    }
}
