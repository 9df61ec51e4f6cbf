// The player's set-up of the popup prefabs: what each popup prefab holds beside its references (wired
// buttons, row and item prefabs, serialized values).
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
            var settings = prefab.GetComponent(typeof(PopupSettings));
            if (settings != null)
            {
                var row = Engine.BuildRoot(typeof(InterfaceSettingsItem), "item");
                var item = row.GetComponent(typeof(InterfaceSettingsItem));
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
            var languages = prefab.GetComponent(typeof(PopupLanguages));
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
                var popup = prefab.GetComponent(GameType(parts[0]));
                if (popup != null)
                {
                    OnClick(Child(popup, parts[1]), popup, parts[2]);
                }
            }
            var win = prefab.GetComponent(typeof(PopupWinCeremony));
            if (win != null)
            {
                var gifts = (Component)Field(win, "giftSection");
                OnClick(((Component)Field(gifts, "contButton")).gameObject, win, "OnButtonClicked");
            }
            var play = prefab.GetComponent(typeof(PopupPlay));
            if (play != null)
            {
                // The highlight boost holds the ad behaviour of its free video, which the popup casts to it.
                var boost = (Component)Field(play, "highlightBoost");
                var ad = boost.gameObject.AddComponent(typeof(PlayPUHighlightBoost));
                foreach (var indicator in new[] { "adLoadingSpinner", "adLoadedIndicator", "adNotReachableIndicator" })
                {
                    SetField(ad, indicator, Child(boost, indicator));
                }
                SetField(ad, "playPU", play);
                SetField(ad, "boost", boost);
                SetField(play, "adBehaviour", ad);
            }
            var offer = prefab.GetComponent(typeof(PopupContinue));
            if (offer != null)
            {
                // Each kind of continue shows its own power-up.
                foreach (var kind in new[] { "Time", "Bomb", "Shuffle" })
                {
                    var powerUp = Engine.BuildRoot(GameType("PowerUp" + kind), kind.ToLower() + "PowerUp");
                    powerUp.transform.SetParent(offer.transform, false);
                    SetField(offer, powerUp.name, powerUp.GetComponent(GameType("PowerUp" + kind)));
                }
            }
        }
    }
}
