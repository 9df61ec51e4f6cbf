// The player's set-up: what the Unity project would hold besides the code (data folders, the prefab and
// scene roots by their names), shared by the console start (Program) and the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

namespace Player
{
    /// <summary>
    /// Sets up the engine stand-in the way the game's Unity project does: the first scene, the
    /// "DataFramework" and "FTUEManager" prefabs, "MenuScene" and "MahjongScene", the popup prefabs and
    /// the data folder. Game types are found by name, so what does not compile yet is reported, not fatal.
    /// </summary>
    public static class Startup
    {
        /// <summary>The first scene of the build.</summary>
        public const string FirstScene = "LoadingScene";

        static readonly Assembly game = Assembly.Load("Belrino");

        /// <summary>What the set-up could not find in the game's build.</summary>
        public static readonly List<string> Missing = new List<string>();

        /// <summary>The game's type of that full name, or null (recorded in Missing).</summary>
        public static Type GameType(string fullName)
        {
            var type = game.GetType(fullName);
            if (type == null && !Missing.Contains(fullName))
            {
                Missing.Add(fullName);
            }
            return type;
        }

        /// <summary>A fresh world over the data folder, saving under saveFolder.</summary>
        public static void Setup(string dataFolder, string saveFolder)
        {
            Missing.Clear();
            Engine.Reset(dataFolder, saveFolder);
            // The game is built for Android phones; the device stand-in plays one.
            Application.platform = RuntimePlatform.Android;
            CacheConfiguration(dataFolder);

            Prefab("DataFramework", "Belrino.Mahjong.DataFramework");
            Prefab("FTUEManager", "Belrino.Mahjong.FTUEManager");
            Scene(FirstScene, "Belrino.Mahjong.AnalyticsNativeEventCatcher", "Belrino.Mahjong.GameLoadingBehaviour");
            Scene("MenuScene", "Belrino.Mahjong.InterfaceTitle");
            Scene("MahjongScene", "Belrino.Mahjong.GameController");
        }

        /// <summary>
        /// The game configuration ships as a plain data file and reaches the game as one delivered
        /// earlier by the server does: through the PlayerPrefs cache, for this client's version.
        /// </summary>
        static void CacheConfiguration(string dataFolder)
        {
            string path = Path.Combine(dataFolder, "GameConfiguration.json");
            if (!File.Exists(path))
            {
                Missing.Add(path);
                return;
            }
            string json = File.ReadAllText(path);
            var data = LitJson.JsonMapper.ToObject(json);
            Application.version = (string)data["gameVersion"];
            if (!PlayerPrefs.HasKey("GameConfiguration"))
            {
                PlayerPrefs.SetString("GameConfiguration", json);
                PlayerPrefs.SetString("gameVersion", Application.version);
            }
        }

        static void Prefab(string path, string rootType)
        {
            var type = GameType(rootType);
            if (type != null)
            {
                Engine.RegisterPrefab(path, () => Engine.BuildRoot(type, path));
            }
        }

        static void Scene(string name, params string[] rootTypes)
        {
            Engine.RegisterScene(name, () =>
            {
                foreach (var rootType in rootTypes)
                {
                    var type = GameType(rootType);
                    if (type != null)
                    {
                        Engine.BuildRoot(type);
                    }
                }
            });
        }

        /// <summary>The screen the game says it shows (its ScreenObserver), with the popups open over it.</summary>
        public static string Screen()
        {
            var framework = GameType("Belrino.Mahjong.DataFramework");
            var popups = GameType("Belrino.Mahjong.PopupManager");
            if (framework == null)
            {
                return "none";
            }
            object instance = framework.GetProperty("Instance").GetValue(null);
            object observer = instance == null ? null : framework.GetProperty("ScreenObserver").GetValue(instance);
            string screen = observer == null ? "none" : observer.GetType().GetProperty("Current").GetValue(observer).ToString();
            object manager = popups == null ? null : UnityEngine.Object.FindObjectOfType(popups);
            object names = manager == null ? null : popups.GetMethod("GetStackedPopupNames").Invoke(manager, null);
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

        /// <summary>Runs frames until the named object is there, taps it, and lets the game answer.</summary>
        public static bool TapWhenThere(string name, float waitSeconds = 30f)
        {
            for (float t = 0; t < waitSeconds; t += 1f / 30f)
            {
                if (Engine.Tap(name))
                {
                    Run(2f);
                    return true;
                }
                Engine.Step();
            }
            return false;
        }
    }
}
