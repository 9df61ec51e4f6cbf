// The player's set-up of the scenes: what the menu and game scenes and the world bundles' prefabs hold beside
// their references (HUD, pages, city map parts, wired buttons).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Belrino.Mahjong;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Player
{
    public static partial class Startup
    {
        /// <summary>
        /// The menu scene: the title (tagged "TitleParent", its buttons calling its handlers) and, beside it, the
        /// world map and the city map, which stay when the title goes.
        /// </summary>
        static void MenuScene()
        {
            var type = typeof(InterfaceTitle);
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
            var menu = worldMap.GetComponentInChildren(typeof(MenuUI), true);
            var levelMap = worldMap.GetComponentInChildren(typeof(LevelMapBehaviour), true);
            var worldUI = (GameObject)Field(component, "worldUI");
            Hud(worldUI, menu, levelMap);
            TilesetsPage((Component)Field(menu, "pageTilesets"));
            Placed(worldUI, typeof(ButterflyUI), "levelMap", levelMap, "worldMap", worldMap);
            BottomBar(menu, levelMap);
            CityParts(menu, levelMap);
            DebugTools(worldUI, levelMap, worldMap);
            FriendsOnMaps(worldUI, levelMap, worldMap);
            Engine.BuildRoot(typeof(GameConfigValidator));
        }

        /// <summary>
        /// Friends' pictures on the maps: the container with its friends (FBUsersBehaviour), the scene's level map and
        /// world map, an anchor on the level map for the groups' pictures there, its top and bottom layouts (each with its
        /// arrow) and world layout showing up to five pictures, and its group prefab's picture a button.
        /// </summary>
        static void FriendsOnMaps(GameObject parent, Component levelMap, Component worldMap)
        {
            var anchor = new GameObject("friendsAnchor").transform;
            anchor.SetParent((Transform)Field(levelMap, "content"), false);
            var container = Placed(parent, typeof(FBMapContainer), "levelMap", levelMap, "worldMap", worldMap, "levelMapAnchor", anchor);
            foreach (var layout in new[] { "topLayout", "bottomLayout", "worldLayout" })
            {
                var go = ((Component)Field(container, layout)).gameObject;
                go.AddComponent<MaxFriendsComponent>().MaxCount = 5;
                if (layout != "worldLayout")
                {
                    Part<Image>(go, "Arrow");
                }
            }
            ((Component)Field((Component)Field(container, "collectionPrefab"), "dogTagPrefab")).gameObject.AddComponent<Button>();
        }

        /// <summary>
        /// The debug build's tools over the maps: the tester menu with the scene's level map and world map (the menu's
        /// button toggling its panel; the panel's buttons and toggles calling its handlers) and the debug console's button.
        /// </summary>
        static void DebugTools(GameObject parent, Component levelMap, Component worldMap)
        {
            var debug = (DebugMenu)Placed(parent, typeof(DebugMenu), "levelMap", levelMap, "worldMap", worldMap);
            OnClick(debug.gameObject, debug, "ToogleDebugMenu");
            var panel = (GameObject)Field(debug, "menuUI");
            foreach (var handler in new[] { "OnPlayLevel", "OnPlayAdRewarded", "ShowDebugConsole", "Add1000Gold", "RefillHearts",
                "ActivateUnlimitedHearts", "Add50Butterflies", "IncrementAllCurrentSouveniers", "FinishLevelsUntil", "SetStarsUntil",
                "SetTimeScale", "ResetAllLevels", "FloodMemory", "UnloadUnusedAssets", "ClearIdentity", "ClearPurchases" })
            {
                OnClick(Part<Button>(panel, handler).gameObject, debug, handler);
            }
            var playAd = ((Component)Field(debug, "playAdButton")).gameObject;
            OnClick(playAd, debug, "OnPlayAdInterstitial");
            ((Toggle)Field(debug, "deCheatProofToggle")).onValueChanged.AddListener(debug.SetDeCheatProofTime);
            Part<Toggle>(panel, "SetAdvancedMahjongSceneTools").onValueChanged.AddListener(debug.SetAdvancedMahjongSceneTools);
            Part<Toggle>(panel, "SetAlwaysChacheInterstitials").onValueChanged.AddListener(debug.SetAlwaysChacheInterstitials);
            panel.SetActive(false);
            Widget(parent, "DebugConsoleButton", null, "OnDebugConsoleButtonTriggered");
        }

        /// <summary>
        /// The menu's counters and buttons, which no field refers to: gold and spin coins, hearts, the spin and slots
        /// buttons of the store, the store's free gold item, the timed offers' map button, the inbox, the challenges
        /// button's handler and the settings button's options.
        /// </summary>
        static void Hud(GameObject parent, Component menu, Component levelMap)
        {
            var store = Field(menu, "pageStore");
            var gold = Widget(parent, "InterfaceCurrency", "button", "OnCurrencyButtonTriggered");
            var spin = Widget(parent, "InterfaceCurrency", "button", "OnCurrencyButtonTriggered");
            SetField(spin, "type", Enum.Parse(Field(gold, "type").GetType(), "Spin"));
            Widget(parent, "InterfaceHearts", null, "OnBuyHeartsButtonTriggered");
            SetField(Widget(parent, "InterfaceSpinButton", "spinButton", "OnPressed"), "store", store);
            SetField(Widget(parent, "InterfaceSlotsButton", "button", "OnClick"), "store", store);

            Widget(((Component)store).gameObject, "FreeGoldAdManager", null, "OnFreeGoldButtonPressed");
            var offers = Widget(parent, "TimedOffersButtonHelper", null, null);
            SetField(offers, "buttonPrefabs", new[] { Resources.Load<GameObject>("TimedOffers/TimedOfferButton") });
            Widget(parent, "InterfaceMessageButton", null, "OnMessageButtonTriggered");
            var challenges = ((Component)Field(menu, "challengesButton")).gameObject;
            var challengeButton = Widget(parent, "InterfaceChallengeButton", null, "OnButtonPressed");
            SetField(challengeButton, "container", challenges);
            SetField(challengeButton, "levelMap", levelMap.gameObject);
            OnClick(challenges, challengeButton, "OnButtonPressed");

            // The options hold their icons; the menu has no level to quit, its options no game controller.
            var settings = (Component)Field(menu, "settingsButton");
            var options = new[] { "Music", "Sound", "Info" };
            var buttons = new InterfaceOptionButton[options.Length];
            for (int i = 0; i < options.Length; i++)
            {
                var go = new GameObject(options[i]);
                go.SetActive(false);
                go.transform.SetParent(settings.transform, false);
                buttons[i] = i < 2 ? go.AddComponent<InterfaceOptionToggle>() : go.AddComponent<InterfaceOptionButton>();
                foreach (var icon in i < 2 ? new[] { "offIcon", "onIcon" } : new string[0])
                {
                    var image = new GameObject(icon).AddComponent<Image>();
                    image.transform.SetParent(go.transform, false);
                    SetField(buttons[i], icon, image);
                }
                SetField(buttons[i], "type", Enum.Parse(typeof(InterfaceOptionButton.OptionType), options[i]));
                OnClick(go, buttons[i], "OnPressed");
            }
            SetField(settings, "optionButtons", buttons);
            SetField(settings, "queueRunner", settings);
            var visibility = settings.GetType().GetMethod("SetSettingsVisibility");
            settings.GetComponent<Toggle>().onValueChanged.AddListener(on => visibility.Invoke(settings, new object[] { on }));
        }

        /// <summary>
        /// A widget of the game under the parent, its button (the field, else its own) calling the handler (if any).
        /// </summary>
        static Component Widget(GameObject parent, string type, string buttonField, string handler)
        {
            var root = Engine.BuildRoot(GameType(type));
            root.transform.SetParent(parent.transform, false);
            var widget = root.GetComponent(GameType(type));
            if (handler != null)
            {
                OnClick(buttonField == null ? root : ((Component)Field(widget, buttonField)).gameObject, widget, handler);
            }
            return widget;
        }

        /// <summary>
        /// The bottom bar: the city maps, the store, the tournament, the social and the tile sets page, one button each
        /// (the menu's tile sets button the last), the store's button with the special offer's bubble.
        /// </summary>
        static void BottomBar(Component menu, Component levelMap)
        {
            var root = new GameObject("BottomUi");
            root.SetActive(false);
            var content = new GameObject("pageContent");
            content.transform.SetParent(root.transform, false);
            var maps = new GameObject("PageMaps").AddComponent(typeof(PageMaps));
            SetField(maps, "levelMap", levelMap);
            var social = Engine.BuildRoot(typeof(PageSocial));
            var pages = Array.CreateInstance(typeof(UIPageBase), 5);
            var buttons = new Button[pages.Length];
            var list = new[] { maps, (Component)Field(menu, "pageStore"), (Component)Field(menu, "pageLeaderBoard"), social.GetComponent(typeof(PageSocial)),
                (Component)Field(menu, "pageTilesets") };
            for (int i = 0; i < list.Length; i++)
            {
                list[i].transform.SetParent(content.transform, false);
                pages.SetValue(list[i], i);
                if (i < 4)
                {
                    buttons[i] = new GameObject(list[i].name + "Button").AddComponent<Button>();
                    buttons[i].transform.SetParent(root.transform, false);
                }
            }
            buttons[4] = (Button)Field(menu, "tilesetsButton");
            Placed(buttons[1].gameObject, typeof(SpecialOfferHandler), "store", list[1]);
            LeaderboardPage((Component)Field(menu, "pageLeaderBoard"));
            SocialPage(list[3]);
            var bar = root.AddComponent(typeof(BottomUi));
            SetField(bar, "pageContent", content.transform);
            SetField(bar, "pages", pages);
            SetField(bar, "pageButtons", buttons);
            root.SetActive(true);
        }

        /// <summary>
        /// The game scene: the board with its HUD, each power-up of the bar a button that asks the power-up manager to
        /// use it, and the highlight boost on the lower HUD with the scene's controller (its unusable icon hidden), its
        /// buy dialog's pay and ad buttons.
        /// </summary>
        static void GameScene()
        {
            MainCamera();
            var root = Engine.BuildRoot(typeof(MahjongSceneManager));
            Layout(root);
            // The match effect the controller instantiates is a prefab asset, outside the scene: its timings too.
            Layout(((Component)Field(root.GetComponentInChildren<GameController>(true), "matchEffectPrefab")).gameObject);
            var manager = root.GetComponentInChildren<PowerUpManager>(true);
            foreach (PowerUpBase powerUp in (IList)Field(manager, "powerUps"))
            {
                var used = powerUp;
                powerUp.gameObject.AddComponent<Button>().onClick.AddListener(() => manager.OnPowerUpButtonPressed(used));
            }
            var lowerUI = (Transform)Field(root.GetComponentInChildren<GameUIManager>(true), "lowerUI");
            var boost = Placed(lowerUI.gameObject, typeof(GameUIHighlightBoost), "controller", root.GetComponentInChildren<GameController>(true));
            ((GameObject)Field(boost, "unusableIcon")).SetActive(false);
            OnClick(boost.gameObject, boost, "OnClicked");
            var dialog = (Component)Field(boost, "buyDialog");
            OnClick(Child(dialog, "payButton"), dialog, "OnPayHighlightPressed");
            OnClick(Child(dialog, "adButton"), boost, "OnVideoHighlightPressed");
        }

        /// <summary>
        /// The tile sets page's content: the event's tile set item, its button choosing the set, and the butterfly level
        /// starter, its play button starting the level.
        /// </summary>
        static void TilesetsPage(Component page)
        {
            var content = ((Component)Field(page, "scrollContent")).gameObject;
            var item = Engine.BuildRoot(typeof(TileSetItem)).GetComponent<TileSetItem>();
            item.transform.SetParent(content.transform, false);
            OnClick(Child(item, "button"), item, "OnClicked");
            var starter = (ButterflyLevelStarter)Placed(content, typeof(ButterflyLevelStarter), "page", page);
            starter.Item = item;
            OnClick(Child(starter, "playButton"), starter, "OnPlay");
        }

        /// <summary>
        /// A component of the game placed under the parent, its references to scene objects (field, object pairs) set
        /// in place of the blank ones made for them.
        /// </summary>
        static Component Placed(GameObject parent, Type type, params object[] references)
        {
            var root = Engine.BuildRoot(type);
            root.transform.SetParent(parent.transform, false);
            var component = root.GetComponent(type);
            for (int i = 0; i < references.Length; i += 2)
            {
                UnityEngine.Object.DestroyImmediate(((Component)Field(component, (string)references[i])).gameObject);
                SetField(component, (string)references[i], references[i + 1]);
            }
            return component;
        }

        /// <summary>The social page's buttons: picture, frame, name, Facebook, ask for and invite.</summary>
        static void SocialPage(Component page)
        {
            OnClick(((Component)Field(page, "avatar")).gameObject, page, "OnPictureChangePressed");
            OnClick(Child(page, "frameButton"), page, "OnFrameChangePressed");
            OnClick(((Component)Field(page, "userNameButton")).gameObject, page, "OnInputPressed");
            OnClick((GameObject)Field(page, "fbButton"), page, "OnFbButtonPressed");
            OnClick(Child(page, "askForButton"), page, "OmAskForPressed");
            OnClick(Child(page, "inviteButton"), page, "OnInvitePressed");
        }

        /// <summary>
        /// The tournament page's rules, prizes and result buttons, and its status box prefab's help and refresh buttons
        /// and badges: one per league, sorted, the top, relegation and promotion badges among them.
        /// </summary>
        static void LeaderboardPage(Component page)
        {
            OnClick(Child(page, "rulesButton"), page, "OnRulesClicked");
            OnClick(Child(page, "pricesButton"), page, "OnPricesClicked");
            OnClick(((Component)Field(page, "resultButton")).gameObject, page, "OnResultButtonPressed");
            var status = (Component)Field(page, "statusPrefab");
            OnClick(((Component)Field(status, "helpButton")).gameObject, status, "OnHelpPressed");
            OnClick((GameObject)Field(status, "refreshGo"), status, "OnRefreshPressed");
            var badges = (Component)Field(status, "badges");
            var sorted = new List<SpriteRenderer>();
            foreach (var badge in new[] { "relegationBadge", "topBadge", "promotionBadge" })
            {
                sorted.Add((SpriteRenderer)Field(badges, badge));
            }
            while (sorted.Count < 5)
            {
                sorted.Add(Part<SpriteRenderer>(badges.gameObject, "badge" + sorted.Count));
            }
            SetField(badges, "sortedBadges", sorted.ToArray());
        }

        /// <summary>The scene's camera, tagged as the main one.</summary>
        static void MainCamera()
        {
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        }

        /// <summary>The serialized values of the scenes' and prefabs' components: "Type:field=value" ({name}: the object's).</summary>
        static readonly string[] SerializedValues =
        {
            "MatchEffect:zMovementDuration=0.1", "MatchEffect:moveApartDuration=0.15", "MatchEffect:waitDuration=0.05",
            "MatchEffect:moveTogetherDuration=0.2", "ScoreBar:starTimeStartOffset=0.3", "ScoreBar:starTimeOffset=0.4",
            "InterfaceBoost:helpLocTag=pu_play_{name}_help"
        };

        /// <summary>
        /// What the scenes and prefabs hold beside their references: their serialized values, each ticket panel's
        /// button under its scale effect, each panel that a transition slides has its move, each souvenir collection
        /// its slots, each friends ranking its row prefab, each gift box (the gift prefabs too) the event of its
        /// opening clip.
        /// </summary>
        static void Layout(GameObject root)
        {
            foreach (var entry in SerializedValues)
            {
                string[] parts = entry.Split(':', '=');
                foreach (var component in root.GetComponentsInChildren(GameType(parts[0]), true))
                {
                    var info = FieldInfo(component, parts[1]);
                    info.SetValue(component, Convert.ChangeType(parts[2].Replace("{name}", component.name), info.FieldType, CultureInfo.InvariantCulture));
                }
            }
            var gifts = new List<Component>(root.GetComponentsInChildren(typeof(GiftBox), true));
            foreach (var section in root.GetComponentsInChildren(typeof(WinPUGiftSection), true))
            {
                gifts.Add((Component)Field(section, "giftPrefab"));
            }
            foreach (var effect in root.GetComponentsInChildren(typeof(GiftEffect), true))
            {
                gifts.Add((Component)Field(effect, "giftBoxPrefab"));
            }
            foreach (var gift in gifts)
            {
                Engine.AddAnimationEvent((Animator)Field(gift, "animator"), "Open", 0.5f, gift, "ShowRewards");
            }
            foreach (var ticketUi in root.GetComponentsInChildren(typeof(InterfaceTicketUi), true))
            {
                var button = ((Component)Field(ticketUi, "buttonScaler")).gameObject;
                if (button.GetComponent<Button>() == null)
                {
                    button.AddComponent<Button>();
                }
            }
            foreach (var ranking in root.GetComponentsInChildren(typeof(FBFriendsRanking), true))
            {
                SetField(ranking, "itemPrefab", Engine.BuildRoot(typeof(InterfaceFBItem)));
            }
            foreach (var goldPacks in root.GetComponentsInChildren(typeof(IAPItemManager), true))
            {
                SetField(goldPacks, "itemPrefab", Engine.BuildRoot(typeof(ShopItem)));
            }
            foreach (var transition in root.GetComponentsInChildren(typeof(InterfaceTransition), true))
            {
                int count = ((IList)Field(transition, "transforms")).Count;
                SetField(transition, "moveVectors", new List<Vector2>(new Vector2[count]));
            }
            var slot = typeof(SouvenirSlot);
            foreach (var collection in root.GetComponentsInChildren(typeof(CollectionContainer), true))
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
        /// The city map's panels and buttons: the ticket panel's button, the landmark panel on the landmarks button,
        /// the souvenir collection's close and buy buttons, and the button back to the world map.
        /// </summary>
        static void CityParts(Component menu, Component levelMap)
        {
            var ticketUi = (Component)Field(levelMap, "ticketUi");
            OnClick(((Component)Field(ticketUi, "buttonScaler")).gameObject, ticketUi, "OnButtonPressed");
            var collection = (Component)Field(levelMap, "collectionContainer");
            OnClick(((Component)Field(collection, "closeButton")).gameObject, levelMap, "CloseCollection");
            OnClick(Child(collection, "buyButton"), collection, "OnBuyButtonPressed");
            var worldMapButton = new GameObject("worldMapButton");
            worldMapButton.transform.SetParent((Transform)Field(levelMap, "content"), false);
            OnClick(worldMapButton, levelMap, "OnWorldMapButton");

            var landmarks = ((Component)Field(menu, "landmarksButton")).gameObject;
            var landmarkUi = landmarks.AddComponent<InterfaceLandmarkUi>();
            SetField(landmarkUi, "levelMap", levelMap);
            SetField(landmarkUi, "processBar", Part<Image>(landmarks, "processBar"));
            SetField(landmarkUi, "processText", Part<TMPro.TextMeshProUGUI>(landmarks, "processText"));
            SetField(landmarkUi, "descriptionText", Part<TMPro.TextMeshProUGUI>(landmarks, "descriptionText"));
            SetField(landmarkUi, "animator", Part<Animator>(landmarks, "animator"));
            OnClick(landmarks, landmarkUi, "OnButtonPressed");
        }

        /// <summary>A new child of the parent holding a component of that type.</summary>
        static T Part<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// A city map of the world bundle: its level buttons "Level1", "Level2" ..., each with the art that its
        /// unlock animation fades; a city gate "Gate1", "Gate2" ... per souvenir collection of the world's data (its
        /// button scaling when pressed) and a landmark "Landmark1" ... per landmark of the world's data. The world's
        /// data is loaded before its map.
        /// </summary>
        public static GameObject CityMap(string name, int levels)
        {
            var map = new GameObject(name);
            var type = typeof(LevelButton);
            for (int i = 1; i <= levels; i++)
            {
                var button = Engine.BuildRoot(type, "Level" + i);
                button.transform.SetParent(map.transform, false);
                var component = button.GetComponent(type);
                ((GameObject)Field(component, "lockedGo")).AddComponent<SpriteRenderer>();
                ((GameObject)Field(component, "activeGo")).AddComponent<SpriteRenderer>();
            }
            var world = DataFramework.Instance.AssetBundleManager.CurrentWorldData;
            for (int i = 0; i < world.BarrierCollections.Length; i++)
            {
                var gate = Engine.BuildRoot(typeof(CityGate), "Gate" + (i + 1));
                gate.transform.SetParent(map.transform, false);
                var button = ((Component)Field(gate.GetComponent<CityGate>(), "button")).gameObject;
                button.SetActive(false);
                SetField(button.AddComponent<ButtonScaleEffect>(), "effectTransform", Part<Image>(button, "effectTransform").transform);
                button.SetActive(true);
            }
            for (int i = 0; i < world.Landmarks.Length; i++)
            {
                var landmark = Engine.BuildRoot(typeof(Landmark), "Landmark" + (i + 1));
                landmark.transform.SetParent(map.transform, false);
                SetField(landmark.GetComponent<Landmark>(), "data", world.Landmarks[i]);
            }
            return map;
        }
    }
}
