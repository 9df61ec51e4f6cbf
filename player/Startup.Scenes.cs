// The player's set-up of the scenes: what the menu and game scenes and the world bundles' prefabs hold beside
// their references (HUD, pages, city map parts, wired buttons).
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
            Hud((GameObject)Field(component, "worldUI"), menu);
            BottomBar(menu, worldMap.GetComponentInChildren(typeof(LevelMapBehaviour), true));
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
            var buttons = Array.CreateInstance(typeof(InterfaceOptionButton), options.Length);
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
            var root = Engine.BuildRoot(GameType(type));
            root.transform.SetParent(parent.transform, false);
            var widget = root.GetComponent(GameType(type));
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
            var maps = new GameObject("PageMaps").AddComponent(typeof(PageMaps));
            SetField(maps, "levelMap", levelMap);
            var social = Engine.BuildRoot(typeof(PageSocial));
            var pages = Array.CreateInstance(typeof(UIPageBase), 4);
            var buttons = new Button[pages.Length];
            var list = new[] { maps, (Component)Field(menu, "pageStore"), (Component)Field(menu, "pageLeaderBoard"), social.GetComponent(typeof(PageSocial)) };
            for (int i = 0; i < list.Length; i++)
            {
                list[i].transform.SetParent(content.transform, false);
                pages.SetValue(list[i], i);
                buttons[i] = new GameObject(list[i].name + "Button").AddComponent<Button>();
                buttons[i].transform.SetParent(root.transform, false);
            }
            var bar = root.AddComponent(typeof(BottomUi));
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
        /// move, each souvenir collection its slots, each friends ranking its row prefab, each gift box (the gift
        /// prefabs too) the event of its opening clip.
        /// </summary>
        static void Layout(GameObject root)
        {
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
            foreach (var ranking in root.GetComponentsInChildren(typeof(FBFriendsRanking), true))
            {
                SetField(ranking, "itemPrefab", Engine.BuildRoot(typeof(InterfaceFBItem)));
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
        /// A city map of the world bundle: its level buttons "Level1", "Level2" ..., each with the art that its
        /// unlock animation fades.
        /// </summary>
        static GameObject CityMap(string name, int levels)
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
            return map;
        }
    }
}
