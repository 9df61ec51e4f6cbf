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
            "Settings=PopupSettings", "Languages=PopupLanguages", "GiftEffect=GiftEffect", "StampEffect=StampEffect",
            "TicketEffect=TicketEffect", "Shop=PopupShop", "SaleResult=PopupSaleResult", "RateMe=PopupRateMe",
            "Update=PopupUpdate", "FBLikeUs=PopupFbLikeUs", "AskFriends=PopupAskFriends", "Messages=FacebookGiftingBehaviour",
            "SpecialOffer=PopupTimedOffers", "DailySpin=PopupDailySpin", "SlotMachine=PopupSlotMachine", "Dog=PopupDog",
            "GetMoreStars=PopupGetMoreStars", "Selfie=PopupSelfie", "Challenges=PopupChallenge", "Avatar=PopupAvatars",
            "Frames=PopupFrames", "LeaderboardHelp=PopupLeaderboardHelp", "LeaderboardPrices=PopupLeaderboardPrices",
            "TournamentStart=PopupTournamentStart", "TournamentEnd=PopupTournamentEnd", "NoAds=PopupNoAds",
            "MoreAds=PopupMoreAds", "Comeback=PopupComeBack", "StageBanner=PopupStageBanner"
        };

        /// <summary>The popups' buttons (their field, else a child of that name) and the handlers they call.</summary>
        static readonly string[] PopupHandlers =
        {
            "PopupPlay:playButton=OnPlay", "PopupFail:againButton=OnRestart", "PopupPause:ResumeButton=OnResume",
            "PopupPause:QuitButton=OnQuit", "PopupMessage:OkButton=OnOkButtonPressed", "PopupYesNo:Option1Button=OnOption1",
            "PopupYesNo:Option2Button=OnOption2", "PopUpNewHearts:RefillButton=OnRefill"
        };

        /// <summary>The popup's object of that field, else its child of that name (made when missing).</summary>
        static GameObject Child(Component popup, string name)
        {
            for (var type = popup.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    var value = field.GetValue(popup);
                    return value as GameObject ?? ((Component)value).gameObject;
                }
            }
            var child = popup.transform.Find(name);
            if (child != null)
            {
                return child.gameObject;
            }
            var go = new GameObject(name);
            go.transform.SetParent(popup.transform, false);
            return go;
        }

        /// <summary>
        /// The popups' buttons calling their handlers, the Win ceremony's Continue among them, and the rows that the
        /// settings and the languages list.
        /// </summary>
        static void PopupButtons(GameObject prefab)
        {
            var settings = prefab.GetComponent(GameType("Belrino.Mahjong.PopupSettings"));
            if (settings != null)
            {
                var row = Engine.BuildRoot(GameType("Belrino.Mahjong.InterfaceSettingsItem"), "item");
                var item = row.GetComponent(GameType("Belrino.Mahjong.InterfaceSettingsItem"));
                foreach (var image in new[] { "buttonHolder/BtnGrey", "buttonHolder/BtnBlue", "buttonHolder/BtnGreen", "symbolHolder/Symbol" })
                {
                    var parts = image.Split('/');
                    var go = new GameObject(parts[1]);
                    go.AddComponent<Image>();
                    go.transform.SetParent(((GameObject)Field(item, parts[0])).transform, false);
                }
                OnClick(row, item, "OnPressed");
                SetField(settings, "itemPrefab", row);
            }
            var languages = prefab.GetComponent(GameType("Belrino.Mahjong.PopupLanguages"));
            if (languages != null)
            {
                var row = new GameObject("item");
                row.AddComponent<Button>();
                new GameObject("label").AddComponent<TMPro.TextMeshProUGUI>().transform.SetParent(row.transform, false);
                SetField(languages, "itemPrefab", row);
            }
            foreach (var handler in PopupHandlers)
            {
                string[] parts = handler.Split(':', '=');
                var popup = prefab.GetComponent(GameType("Belrino.Mahjong." + parts[0]));
                if (popup != null)
                {
                    OnClick(Child(popup, parts[1]), popup, parts[2]);
                }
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
            var worldMap = (Component)Field(component, "worldMapMenu");
            var menu = worldMap.GetComponentInChildren(GameType("Belrino.Mahjong.MenuUI"), true);
            Hud((GameObject)Field(component, "worldUI"), menu);
            BottomBar(menu, worldMap.GetComponentInChildren(GameType("Belrino.Mahjong.LevelMapBehaviour"), true));
        }

        /// <summary>
        /// The menu's counters and buttons, which no field refers to: gold and spin coins, hearts, the spin and slots
        /// buttons of the store, and the settings button's options.
        /// </summary>
        static void Hud(GameObject parent, Component menu)
        {
            var store = Field(menu, "pageStore");
            var gold = Widget(parent, "InterfaceCurrency", "button", "OnCurrencyButtonTriggered");
            var spin = Widget(parent, "InterfaceCurrency", "button", "OnCurrencyButtonTriggered");
            SetField(spin, "type", Enum.Parse(Field(gold, "type").GetType(), "Spin"));
            Widget(parent, "InterfaceHearts", null, "OnBuyHeartsButtonTriggered");
            SetField(Widget(parent, "InterfaceSpinButton", "spinButton", "OnPressed"), "store", store);
            SetField(Widget(parent, "InterfaceSlotsButton", "button", "OnClick"), "store", store);

            var settings = (Component)Field(menu, "settingsButton");
            var options = new[] { "Music", "Sound", "Info", "Quit" };
            var buttons = Array.CreateInstance(GameType("Belrino.Mahjong.InterfaceOptionButton"), options.Length);
            for (int i = 0; i < options.Length; i++)
            {
                var option = Widget(settings.gameObject, i < 2 ? "InterfaceOptionToggle" : "InterfaceOptionButton", null, "OnPressed");
                option.name = options[i];
                SetField(option, "type", Enum.Parse(buttons.GetType().GetElementType().GetNestedType("OptionType"), options[i]));
                option.gameObject.SetActive(false);
                buttons.SetValue(option, i);
            }
            SetField(settings, "optionButtons", buttons);
            SetField(settings, "queueRunner", settings);
            var visibility = settings.GetType().GetMethod("SetSettingsVisibility");
            settings.GetComponent<Toggle>().onValueChanged.AddListener(on => visibility.Invoke(settings, new object[] { on }));
        }

        /// <summary>A widget of the game under the parent, its button (the field, else its own) calling the handler.</summary>
        static Component Widget(GameObject parent, string type, string buttonField, string handler)
        {
            var root = Engine.BuildRoot(GameType("Belrino.Mahjong." + type));
            root.transform.SetParent(parent.transform, false);
            var widget = root.GetComponent(GameType("Belrino.Mahjong." + type));
            OnClick(buttonField == null ? root : ((Component)Field(widget, buttonField)).gameObject, widget, handler);
            return widget;
        }

        /// <summary>The bottom bar: the city maps, the store, the tournament and the social page, one button each.</summary>
        static void BottomBar(Component menu, Component levelMap)
        {
            var root = new GameObject("BottomUi");
            root.SetActive(false);
            var content = new GameObject("pageContent");
            content.transform.SetParent(root.transform, false);
            var maps = new GameObject("PageMaps").AddComponent(GameType("Belrino.Mahjong.PageMaps"));
            SetField(maps, "levelMap", levelMap);
            var social = Engine.BuildRoot(GameType("Belrino.Mahjong.PageSocial"));
            var pages = Array.CreateInstance(GameType("Belrino.Mahjong.UIPageBase"), 4);
            var buttons = new Button[pages.Length];
            var list = new[] { maps, (Component)Field(menu, "pageStore"), (Component)Field(menu, "pageLeaderBoard"), social.GetComponent(GameType("Belrino.Mahjong.PageSocial")) };
            for (int i = 0; i < list.Length; i++)
            {
                list[i].transform.SetParent(content.transform, false);
                pages.SetValue(list[i], i);
                buttons[i] = new GameObject(list[i].name + "Button").AddComponent<Button>();
                buttons[i].transform.SetParent(root.transform, false);
            }
            var bar = root.AddComponent(GameType("Belrino.Mahjong.BottomUi"));
            SetField(bar, "pageContent", content.transform);
            SetField(bar, "pages", pages);
            SetField(bar, "pageButtons", buttons);
            root.SetActive(true);
        }

        /// <summary>The scene's camera, tagged as the main one.</summary>
        static void MainCamera()
        {
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        }

        /// <summary>
        /// What the scenes and prefabs hold beside their references: each panel that a transition slides has its
        /// move, each souvenir collection its slots, each friends ranking its row prefab, each gift box the event
        /// of its opening clip.
        /// </summary>
        static void Layout(GameObject root)
        {
            foreach (var gift in root.GetComponentsInChildren(GameType("Belrino.Mahjong.GiftBox"), true))
            {
                Engine.AddAnimationEvent((Animator)Field(gift, "animator"), "Open", 0.5f, gift, "ShowRewards");
            }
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

        /// <summary>
        /// Runs frames until the named object is there (a button: until it can be pressed), taps it, and lets the
        /// game answer.
        /// </summary>
        public static bool TapWhenThere(string name, float waitSeconds = 30f)
        {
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

        /// <summary>False while the buttons of that name (or path "A/B") are there but none can be pressed yet.</summary>
        static bool Pressable(string name)
        {
            bool found = false;
            foreach (var button in UnityEngine.Object.FindObjectsOfType<Selectable>())
            {
                Transform t = button.transform;
                string[] parts = name.Split('/');
                int i = parts.Length - 1;
                for (; i >= 0 && t != null && t.name == parts[i]; i--)
                {
                    t = t.parent;
                }
                if (i < 0)
                {
                    if (button.isActiveAndEnabled && button.IsInteractable())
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
