// The player's set-up: what the Unity project would hold besides the code (data folders, the prefab and
// scene roots by their names), shared by the console start (Program) and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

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
        public const string FirstScene = "TitleScene";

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

            Prefab("DataFramework", "Belrino.Mahjong.DataFramework", BackButtonOrder);
            Prefab("FTUEManager", "Belrino.Mahjong.FTUEManager");
            Prefab("PopupManager", "Belrino.Mahjong.PopupManager");
            Prefab("AudioController", "Belrino.Mahjong.AudioController");
            foreach (var popup in Popups)
            {
                string[] pair = popup.Split('=');
                Prefab("Popups/" + pair[0], "Belrino.Mahjong." + pair[1], PopupButtons);
            }
            Prefab("CitySign_Paris", "Belrino.Mahjong.CitySign");
            Engine.RegisterPrefab("Paris_levels", () => CityMap("Paris_levels", 3));
            Engine.RegisterPrefab("Paris_gamebackground", () => new GameObject("Paris_gamebackground"));
            Scene(FirstScene, "Belrino.Mahjong.AnalyticsNativeEventCatcher", "Belrino.Mahjong.GameLoadingBehaviour");
            Engine.RegisterScene("MenuScene", MenuScene);
            Scene("MahjongScene", "Belrino.Mahjong.MahjongSceneManager");
        }

        /// <summary>The Resources folder "Popups": the prefab of each PopupType, by its root component.</summary>
        static readonly string[] Popups =
        {
            "Play=PopupPlay", "Win=PopupWinCeremony", "Fail=PopupFail", "Continue=PopupContinue", "Pause=PopupPause",
            "NewHearts=PopUpNewHearts", "Message=PopupMessage", "YesNo=PopupYesNo", "ConnectNow=PopupConnectNow",
            "Settings=PopupSettings", "GiftEffect=GiftEffect", "StampEffect=StampEffect", "TicketEffect=TicketEffect"
        };

        /// <summary>The buttons of the popups on the way through a level, calling the popup's handlers.</summary>
        static void PopupButtons(GameObject prefab)
        {
            var play = prefab.GetComponent(GameType("Belrino.Mahjong.PopupPlay"));
            if (play != null)
            {
                OnClick((GameObject)Field(play, "playButton"), play, "OnPlay");
            }
            var win = prefab.GetComponent(GameType("Belrino.Mahjong.PopupWinCeremony"));
            if (win != null)
            {
                var gifts = (Component)Field(win, "giftSection");
                OnClick(((Component)Field(gifts, "contButton")).gameObject, win, "OnButtonClicked");
            }
        }

        /// <summary>
        /// The menu scene: the title (tagged "TitleParent", its buttons calling its handlers) and, beside it, the
        /// world map and the city map, which stay when the title goes.
        /// </summary>
        static void MenuScene()
        {
            var type = GameType("Belrino.Mahjong.InterfaceTitle");
            if (type == null)
            {
                return;
            }
            MainCamera();
            var title = Engine.BuildRoot(type);
            title.tag = "TitleParent";
            var component = title.GetComponent(type);
            OnClick((GameObject)Field(component, "playButtonObject"), component, "OnTitleButton");
            OnClick((GameObject)Field(component, "fBButtonObject"), component, "OnFBButton");
            OnClick((GameObject)Field(component, "fBHintButtonObject"), component, "OnHFBHintButton");
            Layout(title);
            foreach (var field in new[] { "worldMapMenu", "worldMapCanvas", "worldUI" })
            {
                var value = Field(component, field);
                var go = value as GameObject ?? ((Component)value).gameObject;
                go.transform.SetParent(null, false);
            }
        }

        /// <summary>The scene's camera, tagged as the main one.</summary>
        static void MainCamera()
        {
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        }

        /// <summary>
        /// What the scenes and prefabs hold beside their references: each panel that a transition slides has its
        /// move, each souvenir collection its slots, each friends ranking its row prefab.
        /// </summary>
        static void Layout(GameObject root)
        {
            foreach (var ranking in root.GetComponentsInChildren(GameType("Belrino.Mahjong.FBFriendsRanking"), true))
            {
                SetField(ranking, "itemPrefab", Engine.BuildRoot(GameType("Belrino.Mahjong.InterfaceFBItem")));
            }
            foreach (var transition in root.GetComponentsInChildren(GameType("Belrino.Mahjong.InterfaceTransition"), true))
            {
                int count = ((IList)Field(transition, "transforms")).Count;
                SetField(transition, "moveVectors", new List<Vector2>(new Vector2[count]));
            }
            var slot = GameType("Belrino.Mahjong.SouvenirSlot");
            foreach (var collection in root.GetComponentsInChildren(GameType("Belrino.Mahjong.CollectionContainer"), true))
            {
                var slots = Array.CreateInstance(slot, 3);
                for (int i = 0; i < slots.Length; i++)
                {
                    var go = Engine.BuildRoot(slot, "souvenirSlot" + i);
                    go.transform.SetParent(collection.transform, false);
                    slots.SetValue(go.GetComponent(slot), i);
                }
                SetField(collection, "souvenirSlots", slots);
            }
        }

        /// <summary>
        /// A city map of the world bundle: its level buttons "Level1", "Level2" ..., each with the art that its
        /// unlock animation fades.
        /// </summary>
        static GameObject CityMap(string name, int levels)
        {
            var map = new GameObject(name);
            var type = GameType("Belrino.Mahjong.LevelButton");
            for (int i = 1; type != null && i <= levels; i++)
            {
                var button = Engine.BuildRoot(type, "Level" + i);
                button.transform.SetParent(map.transform, false);
                var component = button.GetComponent(type);
                ((GameObject)Field(component, "lockedGo")).AddComponent<SpriteRenderer>();
                ((GameObject)Field(component, "activeGo")).AddComponent<SpriteRenderer>();
            }
            return map;
        }

        /// <summary>The value of the component's serialized field.</summary>
        static object Field(Component component, string field)
        {
            return component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(component);
        }

        static void SetField(Component component, string field, object value)
        {
            component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(component, value);
        }

        /// <summary>A button's persistent listener, as the scene or prefab holds it: the component's method by name.</summary>
        static void OnClick(GameObject go, Component target, string method)
        {
            var button = go.GetComponent<Button>() ?? go.AddComponent<Button>();
            Engine.AddPersistentListener(button.onClick, target, method);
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

        static void Prefab(string path, string rootType, Action<GameObject> serialized = null)
        {
            var type = GameType(rootType);
            if (type != null)
            {
                Engine.RegisterPrefab(path, () =>
                {
                    var prefab = Engine.BuildRoot(type, path);
                    Layout(prefab);
                    // A prefab holds no object of a scene: the city map it would refer to is not there.
                    foreach (var map in prefab.GetComponentsInChildren(GameType("Belrino.Mahjong.LevelMapBehaviour"), true))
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
        }

        /// <summary>The DataFramework prefab's back button manager asks the listeners in the order of their enum.</summary>
        static void BackButtonOrder(GameObject prefab)
        {
            var manager = prefab.GetComponentInChildren(GameType("Belrino.Mahjong.GoogleBackButtonManager"), true);
            var listeners = Enum.GetValues(GameType("Belrino.Mahjong.BackButtonListener"));
            SetField(manager, "listeners", listeners);
        }

        static void Scene(string name, params string[] rootTypes)
        {
            Engine.RegisterScene(name, () =>
            {
                MainCamera();
                foreach (var rootType in rootTypes)
                {
                    var type = GameType(rootType);
                    if (type != null)
                    {
                        Layout(Engine.BuildRoot(type));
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
