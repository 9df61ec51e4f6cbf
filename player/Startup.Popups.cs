// The player's set-up of the popup prefabs: what each popup prefab holds beside its references (wired
// buttons, row and item prefabs, serialized values).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
            "Update=PopupUpdate", "FBLikeUs=PopupFbLikeUs", "AskFriends=PopupAskFriends", "FBInvite=PopupAskFriends",
            "FBSendHearts=PopupAskFriends", "Messages=FacebookGiftingBehaviour",
            "SpecialOffer=PopupTimedOffers", "DailySpin=PopupDailySpin", "SlotMachine=PopupSlotMachine", "Dog=PopupDog",
            "GetMoreStars=PopupGetMoreStars", "Selfie=PopupSelfie", "Challenges=PopupChallenge", "Avatar=PopupAvatars",
            "Frames=PopupFrames", "LeaderboardHelp=PopupLeaderboardHelp", "LeaderboardPrices=PopupLeaderboardPrices",
            "TournamentStart=PopupTournamentStart", "TournamentEnd=PopupTournamentEnd", "NoAds=PopupNoAds",
            "MoreAds=PopupMoreAds", "Comeback=PopupComeBack", "StageBanner=PopupStageBanner"
        };

        /// <summary>
        /// The popups' buttons (a path of fields, else of children by name) and the handlers they call, with the
        /// argument the listener holds, if any (a bool, else the path of the object handed in). A "CloseButton" or
        /// "CloseBG" is the one the back key presses too (PopupBase.TryBackButtonTrigger).
        /// </summary>
        static readonly string[] PopupHandlers =
        {
            "PopupPlay:playButton=OnPlay", "PopupPlay:CloseButton=ClosePU(true)",
            "PopupPlay:bombBoost/selection/button=OnBombBoostSelected(bombBoost/selection)",
            "PopupPlay:scoreBoost/selection/button=OnScoreBoostSelected(scoreBoost/selection)",
            "PopupPlay:highlightBoost/selection/button=OnHighlightBoostSelected(highlightBoost/selection)",
            "PopupPlay:highlightBuyDialog/adButton=OnAdForHighlightSelected",
            "PopupFail:againButton=OnRestart", "PopupFail:CloseButton=ClosePU(true)",
            "PopupContinue:continueButton=OnPowerUpButtonPressed", "PopupContinue:declineButton=CloseNoContinue",
            "PopupPause:ResumeButton=OnResume", "PopupPause:QuitButton=OnQuit",
            "PopupMessage:OkButton=OnOkButtonPressed", "PopupMessage:CloseButton=OnOkButtonPressed", "PopupYesNo:Option1Button=OnOption1",
            "PopupYesNo:Option2Button=OnOption2", "PopUpNewHearts:RefillButton=OnRefill", "PopUpNewHearts:CloseButton=Close",
            "PopupConnectNow:ConnectButton=OnConnect", "PopupConnectNow:CloseButton=ClosePU(true)",
            "PopupSettings:CloseButton=ClosePU(true)", "PopupLanguages:CloseButton=ClosePU(true)",
            "GiftEffect:CloseBG=ClosePU(true)", "TicketEffect:CloseBG=ClosePU(true)",
            "PopupShop:CloseButton=ClosePU(true)", "PopupSaleResult:CloseButton=ClosePU(true)",
            "PopupRateMe:YayButton=Yay", "PopupRateMe:NayButton=Nay", "PopupUpdate:UpdateButton=OnUpdate",
            "PopupUpdate:CloseButton=ClosePU(true)", "PopupFbLikeUs:LikeButton=Like", "PopupFbLikeUs:CloseButton=ClosePU(true)",
            "PopupAskFriends:sendButton=OnSendButtonPressed", "PopupAskFriends:CloseButton=ClosePU(true)",
            "PopupAskFriends:selectAllCheck=OnSelectAllToggle",
            "FacebookGiftingBehaviour:FbButton=OnFbButtonPressed", "FacebookGiftingBehaviour:CloseButton=ClosePU(true)",
            "PopupTimedOffers:BuyButton=OnBuybuttonPressed", "PopupTimedOffers:CloseButton=ClosePU(true)",
            "PopupDailySpin:spinButton=OnSpin", "PopupDailySpin:CloseButton=CloseNoSpin",
            "PopupSlotMachine:tokenSpinButton=OnSpin", "PopupSlotMachine:goldSpinButton=OnGoldSpin",
            "PopupSlotMachine:CloseButton=ClosePU(true)", "PopupDog:CloseButton=ClosePU(true)",
            "PopupGetMoreStars:FindButton=OnFindButtonPressed", "PopupGetMoreStars:CloseButton=ClosePU(true)",
            "PopupSelfie:SelfieButton=OnTakeSelfieButtonClicked", "PopupSelfie:CloseButton=OnBackButtonClicked",
            "PopupChallenge:FindButton=OnFindButtonPressed", "PopupChallenge:CloseButton=ClosePU(true)",
            "PopupAvatars:CloseButton=ClosePU(true)", "PopupFrames:CloseButton=ClosePU(true)",
            "PopupLeaderboardHelp:CloseButton=ClosePU(true)", "PopupLeaderboardPrices:CloseButton=ClosePU(true)",
            "PopupTournamentStart:CloseButton=ClosePU(true)", "PopupTournamentEnd:CloseButton=ClosePU(true)",
            "PopupNoAds:ShopButton=OnShop", "PopupNoAds:CloseButton=ClosePU(true)",
            "PopupMoreAds:CollectButton=OnCollect", "PopupMoreAds:IncreaseButton=OnIncrease",
            "PopupComeBack:ClaimButton=OnClaim", "PopupComeBack:DoubleButton=OnDouble"
        };

        /// <summary>
        /// The popup's object at the path: at each step the field of that name of the component reached (of an object:
        /// its first behaviour), else its child of that name (made when missing).
        /// </summary>
        static GameObject Child(Component popup, string path)
        {
            // The walk starts at the popup component and resolves one path segment per pass. For
            // "bombBoost/selection/button", "bombBoost" is looked up on the popup, "selection" on
            // whatever that returned, and "button" on the result of that step.
            object current = popup;
            foreach (var name in path.Split('/'))
            {
                // When a step lands on a GameObject, the fields searched are those of its first
                // MonoBehaviour. When it lands on a component, that component's own fields are
                // searched.
                var go = current as GameObject ?? ((Component)current).gameObject;
                var component = current as Component ?? go.GetComponent<MonoBehaviour>();
                // Cleared so the field search below can tell whether this segment matched
                // anything.
                current = null;
                var type = component == null ? null : component.GetType();
                // Climbs from the component's type to its base types, stopping at the first
                // non-null field value or once the type leaves PopupBase's assembly. DeclaredOnly
                // with both visibilities reaches each level's private fields, and stopping at the
                // assembly boundary keeps UnityEngine's base classes out of the search. A field
                // that exists but holds null counts as no match, so the search goes on.
                for (; current == null && type != null && type.Assembly == typeof(PopupBase).Assembly; type = type.BaseType)
                {
                    var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                    current = field == null ? null : field.GetValue(component);
                }
                // Looked up even when a field matched, but used only if no field did. A plain name
                // without a slash finds only a direct child of go.
                var child = go.transform.Find(name);
                if (current == null && child != null)
                {
                    current = child.gameObject;
                }
                else if (current == null)
                {
                    // With neither a field nor a child, an empty child of that name is made,
                    // keeping its local transform. A path therefore always yields an object, and
                    // the same path asked for later finds this child.
                    var made = new GameObject(name);
                    made.transform.SetParent(go.transform, false);
                    current = made;
                }
            }
            // The last step may hold a component, such as a Button field, or an object. Either way
            // its GameObject is what callers wire.
            return current as GameObject ?? ((Component)current).gameObject;
        }

        /// <summary>
        /// The popups' buttons calling their handlers, the Win ceremony's Continue among them, the rows and items that
        /// the popups list, and the values their code asserts.
        /// </summary>
        static void PopupButtons(GameObject prefab)
        {
            // The settings popup's row prefab is an InterfaceSettingsItem root whose button and
            // symbol holders receive Image children. The row's click calls the item's OnPressed.
            var settings = prefab.GetComponent(typeof(PopupSettings));
            if (settings != null)
            {
                var row = Engine.BuildRoot(typeof(InterfaceSettingsItem), "setting");
                var item = row.GetComponent(typeof(InterfaceSettingsItem));
                foreach (var image in new[] { "buttonHolder/BtnGrey", "buttonHolder/BtnBlue", "buttonHolder/BtnGreen", "symbolHolder/Symbol" })
                {
                    // Each entry is "field/child". For example, "buttonHolder/BtnGrey" makes an
                    // Image named "BtnGrey" under the GameObject held in the item's buttonHolder
                    // field, so those fields must hold GameObjects for the cast to succeed.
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
                // The language row carries no game component, only a Button and a TextMeshPro
                // child named "label".
                var row = new GameObject("language");
                row.AddComponent<Button>();
                new GameObject("label").AddComponent<TMPro.TextMeshProUGUI>().transform.SetParent(row.transform, false);
                SetField(languages, "itemPrefab", row);
            }
            PopupItems(prefab);
            // Each effect's close button is renamed "CloseBG" before the handler loop below runs.
            // The "GiftEffect:CloseBG" and "TicketEffect:CloseBG" entries resolve through Child,
            // which finds no field of that name and falls back to this child, so this step must
            // come first. The added Image becomes the button's target graphic.
            foreach (var effect in new[] { typeof(GiftEffect), typeof(TicketEffect) })
            {
                var popup = prefab.GetComponent(effect);
                if (popup != null)
                {
                    var button = (Button)Field(popup, "closeButton");
                    button.name = "CloseBG";
                    button.targetGraphic = button.gameObject.AddComponent<Image>();
                }
            }
            foreach (var handler in PopupHandlers)
            {
                // Splitting on ':', '=', '(' and ')' gives three parts for
                // "PopupPlay:playButton=OnPlay". "PopupPlay:CloseButton=ClosePU(true)" gives five
                // parts: the closing parenthesis leaves an empty last element, and parts[3] is
                // "true". A length under four therefore means the handler takes no argument.
                string[] parts = handler.Split(':', '=', '(', ')');
                // Entries are keyed by component type, so a prefab lacking that component skips
                // them. A prefab holding it gets every one of its entries; for example, each
                // prefab with PopupAskFriends gets the send, close and select-all wiring.
                var popup = prefab.GetComponent(GameType(parts[0]));
                if (popup == null)
                {
                    continue;
                }
                var go = Child(popup, parts[1]);
                bool flag;
                if (parts.Length < 4)
                {
                    OnClick(go, popup, parts[2]);
                }
                else if (bool.TryParse(parts[3], out flag))
                {
                    OnClick(go, popup, parts[2], flag);
                }
                else
                {
                    // Any other argument is a path. The handler's first parameter type chooses
                    // which component on the object at that path is passed. For example,
                    // OnHighlightBoostSelected receives the component of its parameter's type
                    // found on highlightBoost/selection.
                    var type = popup.GetType().GetMethod(parts[2]).GetParameters()[0].ParameterType;
                    OnClick(go, popup, parts[2], Child(popup, parts[3]).GetComponent(type));
                }
            }
            // The win ceremony's continue button sits in its gift section but calls the ceremony's
            // own OnButtonClicked.
            var win = prefab.GetComponent(typeof(PopupWinCeremony));
            if (win != null)
            {
                var gifts = (Component)Field(win, "giftSection");
                OnClick(((Component)Field(gifts, "contButton")).gameObject, win, "OnButtonClicked");
                // The gift prefab's button is on the box's own object: the section moves it and destroys it with the box.
                var box = (Component)Field(gifts, "giftPrefab");
                // The old button's object is removed, and the box's field is repointed to a fresh
                // Button on the box itself.
                UnityEngine.Object.DestroyImmediate(((Component)Field(box, "button")).gameObject);
                SetField(box, "button", box.gameObject.AddComponent<Button>());
            }
            var play = prefab.GetComponent(typeof(PopupPlay));
            if (play != null)
            {
                // The highlight boost holds the ad behaviour of its free video, which the popup casts to it.
                var boost = (Component)Field(play, "highlightBoost");
                // The ad behaviour is added to the highlight boost's own object. Its three
                // indicators come from Child on the boost: the boost's fields first, otherwise
                // children found or made by name.
                var ad = boost.gameObject.AddComponent(typeof(PlayPUHighlightBoost));
                foreach (var indicator in new[] { "adLoadingSpinner", "adLoadedIndicator", "adNotReachableIndicator" })
                {
                    SetField(ad, indicator, Child(boost, indicator));
                }
                // The references run both ways: the ad behaviour knows the popup and the boost,
                // and the popup knows the ad behaviour.
                SetField(ad, "playPU", play);
                SetField(ad, "boost", boost);
                SetField(play, "adBehaviour", ad);
                // The boosts' buttons deselect by a second tap; the highlight's buy dialog pays with gold.
                foreach (var selection in prefab.GetComponentsInChildren(typeof(InterfaceSelectButton), true))
                {
                    SetField(selection, "deselectByClickAgain", true);
                }
                var dialog = (Component)Field(play, "highlightBuyDialog");
                // The pay button calls the dialog's own handler. The dialog's ad button is instead
                // wired through the handler list to the popup's OnAdForHighlightSelected.
                OnClick(Child(dialog, "payButton"), dialog, "OnPayHighlightPressed");
            }
            var offer = prefab.GetComponent(typeof(PopupContinue));
            if (offer != null)
            {
                // Each kind of continue shows its own power-up.
                foreach (var kind in new[] { "Time", "Bomb", "Shuffle" })
                {
                    // The root's name doubles as the field that receives it. "Time" builds a
                    // PowerUpTime root named "timePowerUp", which is then set into the popup field
                    // "timePowerUp", so each kind's object name and field name must match.
                    var powerUp = Engine.BuildRoot(GameType("PowerUp" + kind), kind.ToLower() + "PowerUp");
                    powerUp.transform.SetParent(offer.transform, false);
                    SetField(offer, powerUp.name, powerUp.GetComponent(GameType("PowerUp" + kind)));
                }
            }
        }

        /// <summary>
        /// The item prefabs the popups instantiate (roots of their own, with what the code reads on them) and the
        /// values the popups' code asserts.
        /// </summary>
        static void PopupItems(GameObject prefab)
        {
            // Every IAPItemManager in the prefab, inactive ones included, gets isPU set to true.
            foreach (var store in prefab.GetComponentsInChildren(typeof(IAPItemManager), true))
            {
                SetField(store, "isPU", true);
            }
            foreach (var store in prefab.GetComponentsInChildren(typeof(HeartItemManager), true))
            {
                // Each heart store gets a ShopItem root of its own, handed over as the ShopItem
                // component rather than as the object.
                SetField(store, "itemPrefab", Engine.BuildRoot(typeof(ShopItem)).GetComponent<ShopItem>());
            }
            var spin = prefab.GetComponent(typeof(PopupDailySpin));
            if (spin != null)
            {
                // The daily spin's reward prefab is handed over as the root object. Its
                // closePuDelay field receives a float, so the literal needs the f suffix.
                SetField(spin, "goodPrefab", Engine.BuildRoot(typeof(InterfaceReward)));
                SetField(spin, "closePuDelay", 1f);
            }
            var friends = prefab.GetComponent(typeof(PopupAskFriends));
            if (friends != null)
            {
                // The friend row's click calls the row's own OnClick.
                var row = Engine.BuildRoot(typeof(InterfaceFBSelectionItem));
                OnClick(row, row.GetComponent(typeof(InterfaceFBSelectionItem)), "OnClick");
                SetField(friends, "friendSelectionPrefab", row);
            }
            var inbox = prefab.GetComponent(typeof(FacebookGiftingBehaviour));
            if (inbox != null)
            {
                // Both inbox prefabs are roots of the same type, told apart only by their names.
                SetField(inbox, "fbRequestPrefab", Engine.BuildRoot(typeof(InterfaceMessageItem), "fbRequest"));
                SetField(inbox, "unclaimedRequestPrefab", Engine.BuildRoot(typeof(InterfaceMessageItem), "unclaimedRequest"));
            }
            var machine = prefab.GetComponent(typeof(PopupSlotMachine));
            if (machine != null)
            {
                SlotMachine(machine);
            }
        }

        /// <summary>The slot machine: its symbols' images, three wheels of three slots, and the symbols they show.</summary>
        static void SlotMachine(Component machine)
        {
            // All values of the enum, Any included. Every symbol gets an image below, while the
            // wheels' icons later leave Any out.
            var symbols = (PopupSlotMachine.WS[])Enum.GetValues(typeof(PopupSlotMachine.WS));
            // Each of the two providers gets a separate set of images: one child per symbol, named
            // after it, and paired with that symbol in the list.
            foreach (var field in new[] { "wheelsWSProvider", "priceBoardsWSProvider" })
            {
                var provider = (Component)Field(machine, field);
                var images = new List<WSProvider.WSImage>();
                foreach (var symbol in symbols)
                {
                    var image = new GameObject(symbol.ToString()).AddComponent<Image>();
                    image.transform.SetParent(provider.transform, false);
                    images.Add(new WSProvider.WSImage { ws = symbol, image = image });
                }
                SetField(provider, "wsImages", images);
            }
            // Three wheels of three slots each. Each wheel root sits under the machine, but its
            // slots go under the object held in that wheel's "wheel" field rather than under the
            // root.
            var wheels = new TileSetWheel[3];
            for (int i = 0; i < wheels.Length; i++)
            {
                var wheel = Engine.BuildRoot(typeof(TileSetWheel), "wheel" + i);
                wheel.transform.SetParent(machine.transform, false);
                wheels[i] = wheel.GetComponent<TileSetWheel>();
                var slots = new TileSetSlot[3];
                for (int j = 0; j < slots.Length; j++)
                {
                    var slot = Engine.BuildRoot(typeof(TileSetSlot), "slot" + j);
                    slot.transform.SetParent(((Component)Field(wheels[i], "wheel")).transform, false);
                    slots[j] = slot.GetComponent<TileSetSlot>();
                }
                // A wheel's slots array is set only once all three of its slots are built. The
                // machine gets the wheels array after the loop.
                SetField(wheels[i], "slots", slots);
            }
            SetField(machine, "wheels", wheels);
            // The icons are every symbol except Any, in enum order, copied into a new list.
            SetField(machine, "wheelIcons", new List<PopupSlotMachine.WS>(symbols.Where(symbol => symbol != PopupSlotMachine.WS.Any)));
        }
    }
}
