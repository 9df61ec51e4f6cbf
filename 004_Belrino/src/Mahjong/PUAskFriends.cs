/*
 * Builds a Facebook friend-selection popup with three modes: asking for hearts, inviting friends
 * and giving hearts. The mode comes from the AskFriendsData factory that matches the popup type.
 * UpdatePopup stores the data, and OnEnable then resets the header, send button and select-all
 * check. OnEnable fills the peppy list from FbHandler.Friends, or in Invite mode fills the
 * invitable list from an asynchronous request. Both lists share one two-column grid with peppy
 * items first, and every item starts selected and reports toggles to OnFriendSelectionChanged.
 * OnDisable unsubscribes and destroys all items, so each enable rebuilds the lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Belrino.Mahjong.AnalyticsDataDispatching;
namespace Belrino.Mahjong
{
    /// <summary>
    /// Carries the popup mode and its localized texts, and each factory fills a different subset.
    /// Ask sets the ask, invite and header texts, Invite sets the invite and header texts, and Give
    /// sets only the header.
    /// </summary>
    public class AskFriendsData : PopupBase.PopupDataBase
    {
        /// <summary>
        /// Localization keys are resolved through ScriptLocalization.Get when a factory runs, so
        /// the texts follow the language active at that moment.
        /// </summary>
        private static readonly string locStringInviteHeader = "fb_invite_header";

        private static readonly string locStringInviteMessage = "fb_invite_message";

        private static readonly string locStringHeartRequestHeader = "pu_requestHearts_header";

        private static readonly string locStringHeartRequestMessage =
            "fb_requestHeart_message";

        private static readonly string locStringHeartRequestInviteMessage = "fb_requestHeartInvite_message";

        /// <summary>
        /// The popup reads this to choose which list is built, which background height is used and
        /// which send calls run.
        /// </summary>
        public AskFriendState state;

        private const string locStringHeartGiftingHeader = "pu_give_header";

        public string askMessage;

        public string inviteMessage;

        public string headerText;

        /// <summary>
        ///     create data set for asking friends
        /// </summary>
        /// <returns>The for ask for hearts data.</returns>
        public static AskFriendsData CreateAskForHeartsData()
        {
            AskFriendsData data = new AskFriendsData
            {
                state = AskFriendState.Ask,
                askMessage = I2.Loc.ScriptLocalization.Get(locStringHeartRequestMessage),
                inviteMessage = I2.Loc.ScriptLocalization.Get(locStringHeartRequestInviteMessage),
                headerText = I2.Loc.ScriptLocalization.Get(locStringHeartRequestHeader)
            };
            return data;
        }

        public static AskFriendsData CreateInviteFriendsData()
        {
            AskFriendsData data = new AskFriendsData
            {
                state = AskFriendState.Invite,
                inviteMessage = I2.Loc.ScriptLocalization.Get(locStringInviteMessage),
                headerText = I2.Loc.ScriptLocalization.Get(locStringInviteHeader)
            };
            return data;
        }

        /// <summary>
        ///     Gift friends a heart
        /// </summary>
        public static AskFriendsData CreateGiveHeartsData()
        {
            AskFriendsData data = new AskFriendsData
            {
                state = AskFriendState.Give,
                headerText = I2.Loc.ScriptLocalization.Get(locStringHeartGiftingHeader)
            };
            return data;
        }
    }

    public class PopupAskFriends : PopupBase
    {
        /// <summary>
        /// Grid constants shared by PositionItems and AdjustScrollHeight. Items alternate between x
        /// = 28 and x = 266, and each row of two sits 100 units below the previous one, starting at
        /// y = -8.
        /// </summary>
        private static readonly float ItemHDist = 266;

        private static readonly float ItemVDist = -100;

        private static readonly float ItemVStartOffset = -8;

        private static readonly float ItemHStartOffset = 28;

        /// <summary>
        /// Background heights picked by InitBGSize: sizeWithTabs in Ask mode, sizeWithOutTabs in
        /// every other mode.
        /// </summary>
        [SerializeField]
        private float sizeWithTabs;

        [SerializeField]
        private float sizeWithOutTabs;

        /// <summary>
        ///     Tabs.
        /// </summary>
        [SerializeField]
        private InterfaceTab[] tabs;

        [SerializeField]
        private GameObject friendSelectionPrefab;

        [SerializeField]
        private Transform scrollView;

        [SerializeField]
        private Image selectAllCheck;

        [SerializeField]
        private TMPro.TMP_Text header;

        [SerializeField]
        private RectTransform bgTransform;

        [SerializeField]
        private Button sendButton;

        [SerializeField]
        private ScrollRectExtended scrollRect;

        /// <summary>
        /// Assigned by UpdatePopup. OnEnable dereferences it right away, so it must be set before
        /// the popup is enabled.
        /// </summary>
        private AskFriendsData data;

        /// <summary>
        ///     list of peppy players you didn't play with today
        /// </summary>
        private List<InterfaceFBSelectionItem> itemListInvitable;

        /// <summary>
        ///     list of peppy players you played with today
        /// </summary>
        private List<InterfaceFBSelectionItem> itemListPeppy;

        /// <summary>
        ///     Gets the fb handler.
        /// </summary>
        /// <value>
        ///     The fb handler.
        /// </value>
        private static FBHandler FbHandler
        {
            get
            {
                return DataFramework.Instance.FBHandler;
            }
        }

        /// <summary>
        /// True only when the invitable list has items and its first item is active. The tab
        /// handlers switch all invitable items on or off together, so the first item stands for the
        /// whole list, and an empty list counts as not in use.
        /// </summary>
        private bool UseInvitableFriends
        {
            get
            {
                bool invitableFriendsUsed = true;
                return itemListInvitable.Count > 0 && itemListInvitable[0].gameObject.activeSelf == invitableFriendsUsed;
            }
        }

        protected override void UpdatePopup(PopupDataBase newData)
        {
            // The cast on the next line throws for any other data type, whether or not the
            // assertion is active.
            Assert.IsTrue(newData is AskFriendsData, "newData is AskFriendsData");
            this.data = (AskFriendsData)newData;
        }

        /// <summary>
        ///     sends asking peppy friends for a heart
        /// </summary>
        public void OnSendButtonPressed()
        {
            // The connection is checked before closing, so with no connection the popup stays open
            // and only the error popup is shown.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ShowErrorPU(ErrorType.NoInternetConnection);
                return;
            }

            this.ClosePU(false);
            if (this.data.state == AskFriendState.Ask)
            {
                SendPeppyHeartRequests();
            }

            // Which sends run depends on the mode. Ask sends heart requests, and any mode other
            // than Give also sends invites while the invitable list is in use. For example, Ask
            // with visible invitable items runs both the request path and the invite path.
            if ((this.data.state != AskFriendState.Give) && this.UseInvitableFriends)
            {
                SendInvites();
            }

            if (this.data.state == AskFriendState.Give)
            {
                SendGifts();
            }
        }

        /// <summary>
        /// Passed as the result callback of the gifting calls; ErrorType.None raises no popup.
        /// </summary>
        private void ShowErrorPU(ErrorType errorType)
        {
            if (errorType != ErrorType.None)
            {
                PopupManager.ShowErrorPU(errorType);
            }
        }

        /// <summary>
        ///     sends the peppy heart requests.
        /// </summary>
		private void SendPeppyHeartRequests()
        {
            // Collects the Facebook IDs of the selected peppy items only, and calls AskFriends
            // even when none are selected.
            var ids = itemListPeppy.Where(item => item.Selected).Select(item => item.FbID).ToArray();
            FbHandler.Gifting.AskFriends(ids, ShowErrorPU);
        }

        /// <summary>
        ///     Send heart to selected friends
        /// </summary>
        private void SendGifts()
        {
            var ids = itemListPeppy.Where(item => item.Selected).Select(item => item.FbID).ToArray();
            FbHandler.Gifting.SendHearts(ids, ShowErrorPU);
        }

        /// <summary>
        ///     sends invite to select peppy friends to play
        /// </summary>
        private void SendInvites()
        {
            string[] userIds = this.itemListInvitable.Where(item => item.Selected).Select(item => item.FbID).ToArray();
            // An empty selection sends no invites and fires no analytics event.
            if (userIds.Length > 0)
            {
                FbHandler.Gifting.InviteFriends(userIds, this.data.inviteMessage, this.data.headerText);
                // Records the invite count, the current popup stack, whether the popup opened
                // automatically and the mode name, e.g. "AskFriendsPuType Invite".
                AnalyticsFriendInviteData invitedData = new AnalyticsFriendInviteData
                {
                    InviteCount = userIds.Length,
                    InvitePopupStack = PopupManager.GetStackedPopupNames(),
                    InviteIsAutoPu = StartedAsAutoPu,
                    InviteDetails = "AskFriendsPuType " + this.data.state
                };
                Analytics.FireFriendsInvited(invitedData, AnalyticsFireMode.Instant);
            }
        }

        /// <summary>
        ///     Toggles whether every friend is selected
        /// </summary>
        public void OnSelectAllToggle()
        {
            // The checkmark image's enabled flag is the select-all state. Pressing it flips the
            // flag and applies the new value to every item in both lists, hidden items included.
            // The send button follows the flag, so deselecting all disables sending.
            bool select = !this.selectAllCheck.enabled;
            this.selectAllCheck.enabled = select;
            this.itemListPeppy.ForEach(item => item.Selected = select);
            this.itemListInvitable.ForEach(item => item.Selected = select);
            this.sendButton.interactable = select;
            this.SetDirtyScrollRect();
        }

        /// <summary>
        ///     shortcut to dirty the scroll rect
        /// </summary>
        private void SetDirtyScrollRect()
        {
            // Deactivating and reactivating the scroll view makes Unity run OnDisable and OnEnable
            // on its components, which forces the scroll content to refresh.
            this.scrollView.gameObject.SetActive(false);
            this.scrollView.gameObject.SetActive(true);
        }

        /// <summary>
        ///     shows all friend tabs
        /// </summary>
        public void OnAllFriendsSelected(InterfaceTab sender)
        {
            // Showing the invitable items makes UseInvitableFriends true, so they count again in
            // selection checks, scroll height and sending.
            this.itemListInvitable.ForEach(item => item.gameObject.SetActive(true));
            this.HandleTabSelection(sender);
        }

        /// <summary>
        ///     shows only peppy todays tab
        /// </summary>
        public void OnPeppyFriendsSelected(InterfaceTab sender)
        {
            // Hidden invitable items keep their selection but are left out of sending and out of
            // the select-all and send-button checks.
            this.itemListInvitable.ForEach(item => item.gameObject.SetActive(false));
            this.HandleTabSelection(sender);
        }

        /// <summary>
        /// After moving the selection to the sender, this rechecks the selection state and scroll
        /// height, because both depend on whether invitable items are now visible. Movement is
        /// stopped so the resized content does not keep scrolling.
        /// </summary>
        private void HandleTabSelection(InterfaceTab sender)
        {
            for (int i = 0; i < this.tabs.Length; i++)
            {
                this.tabs[i].Deselect();
            }

            sender.Select();
            this.OnFriendSelectionChanged();
            this.AdjustScrollHeight();
            this.scrollRect.StopMovement();
            this.SetDirtyScrollRect();
        }

        private void Awake()
        {
            // Each serialized object reference used later is asserted here.
            Assert.IsTrue(this.scrollView != null, "scrollView != null");
            Assert.IsTrue(this.friendSelectionPrefab != null, "friendSelectionPrefab != null");
            Assert.IsTrue(this.tabs != null, "tabs != null");
            Assert.IsTrue(this.selectAllCheck != null, "selectAllCheck != null");
            Assert.IsTrue(this.header != null, "header != null");
            Assert.IsTrue(this.bgTransform != null, "bgTransform != null");
            Assert.IsTrue(this.sendButton != null, "sendButton != null");
            Assert.IsTrue(this.scrollRect != null, "scrollRect != null");
            this.HidesPreviousPus = true;
            // The lists are created once here and are only cleared and refilled afterwards.
            this.itemListPeppy = new List<InterfaceFBSelectionItem>();
            this.itemListInvitable = new List<InterfaceFBSelectionItem>();
        }

        private void OnEnable()
        {
            // Resets the check and the send button to the all-selected state, which matches items
            // that InitItemBasics creates selected.
            this.selectAllCheck.enabled = true;
            this.header.text = this.data.headerText;
            this.sendButton.interactable = true;
            this.InitEvents();
            this.InitTabs();
            this.InitBGSize();
            // Invite mode builds no peppy items here; it requests the invitable friends
            // instead.
            if (this.data.state != AskFriendState.Invite)
            {
                this.InitPeppyFriends();
            }
            else
            {
                this.InitInvitableFriends();
            }
        }

        /// <summary>
        /// Removing the handler before adding it keeps a single subscription when the popup is
        /// enabled again.
        /// </summary>
        private void InitEvents()
        {
            // first the event will be possibly deleted second always created
            FbHandler.FriendsUpdated -= this.OnPeppyFriendsChanged;
            FbHandler.FriendsUpdated += this.OnPeppyFriendsChanged;
        }

        private void InitTabs()
        {
            foreach (InterfaceTab tab in this.tabs)
            {
                tab.gameObject.SetActive(this.data.state == AskFriendState.Ask);

                // The tab is set to deactive as false il always the other tabs will be shown all other should be set to false
                tab.gameObject.SetActive(false);
            }
        }

        private void InitBGSize()
        {
            if (this.data.state == AskFriendState.Ask)
            {
                this.bgTransform.sizeDelta = new Vector2(
                    this.bgTransform.sizeDelta.x,
                    this.sizeWithTabs);
            }
            else
            {
                this.bgTransform.sizeDelta = new Vector2(
                    this.bgTransform.sizeDelta.x,
                    this.sizeWithOutTabs);
            }
        }

        private void InitInvitableFriends()
        {
            // The result arrives later through ProcessInvitableFriends, possibly after the popup
            // has been deactivated.
            FbHandler.UpdateInvitableFriends(
                this.ProcessInvitableFriends,
                50);
        }

        /// <summary>
        ///     Recalculates the count of selected friends and adjusts
        ///     the enable state of the sent button and select all checkbox.
        /// </summary>
        private void OnFriendSelectionChanged()
        {
            // Enumerable.All is true on an empty list, so with no peppy items only the invitable
            // list decides the check. While invitable items are hidden they count as all selected
            // and none selected, so they neither clear the select-all check nor enable sending.
            bool allPeppyFriendsSelected = this.itemListPeppy.All(item => item.Selected);
            bool allInvitableFriendsSelected = true;
            bool anyPeppyFriendsSelected = this.itemListPeppy.Any(item => item.Selected);
            bool anyInvitableFriendsSelected = false;
            if (this.UseInvitableFriends)
            {
                allInvitableFriendsSelected = this.itemListInvitable.All(item => item.Selected);
                anyInvitableFriendsSelected = this.itemListInvitable.Any(item => item.Selected);
            }

            this.selectAllCheck.enabled = allPeppyFriendsSelected && allInvitableFriendsSelected;
            // For example, three peppy items with one deselected and hidden invitable items leave
            // the check off and the send button enabled.
            this.sendButton.interactable = anyPeppyFriendsSelected || anyInvitableFriendsSelected;
        }

        private void ProcessInvitableFriends(Dictionary<string, object> rawFriends)
        {
            // Skips building items when the popup was deactivated before the response arrived,
            // because OnDisable has already cleared the lists.
            if (!this.gameObject.activeSelf)
            {
                return;
            }

            // Expects a "data" entry holding a List<object> of per-friend dictionaries. A null
            // response or one without "data" adds nothing.
            if ((rawFriends != null) && rawFriends.ContainsKey("data"))
            {
                var friendsData = rawFriends["data"] as List<object>;
                Assert.IsTrue(friendsData != null, "Error in parsing invitable friends, friendsData == null");
                foreach (var current in friendsData)
                {
                    var item = Instantiate(this.friendSelectionPrefab).GetComponent<InterfaceFBSelectionItem>();
                    var dataDict = current as Dictionary<string, object>;
                    Assert.IsTrue(dataDict != null, "Error in parsing invitable friends, dataDict == null");
                    FBHandler.ParseId(item, dataDict);
                    FBHandler.ParseFirstName(item, dataDict);
                    
                    // The picture is fetched by the friend's "name" entry when present, otherwise
                    // by the parsed ID, with spaces removed.
                    string pictureUrl = (string)(dataDict.ContainsKey("name") ? dataDict["name"] : item.FbID);
                    DataFramework.Instance.FBHandler.GetPicture(pictureUrl.Replace(" ", string.Empty), dataDict, delegate (Sprite sprite)
                    {
                        // The sprite can arrive after the item was destroyed; Unity's overloaded
                        // null check on a destroyed object skips the assignment.
                        if (sprite != null && item != null)
                        {
                            item.UserPic = sprite;
                        }
                    });
                    this.InitItemBasics(item);
                    this.itemListInvitable.Add(item);
                }

                // Invitable items continue the grid after the peppy items. With 3 peppy items, the
                // first invitable item gets index 3 and lands at (266, -108).
                this.PositionItems(this.itemListInvitable, this.itemListPeppy.Count);
            }
        }

        /// <summary>
        ///     Inits the peppy friend related things.
        ///     Instantiates fb friends and fb invite prefabs.
        /// </summary>
        private void InitPeppyFriends()
        {
            var friends = FbHandler.Friends;

            // Instantiates friends from peppy who were in game today
            foreach (var friend in friends)
            {
                this.AddUserToPeppyList(friend);
            }
            // Peppy items always start at grid index 0.
            this.PositionItems(this.itemListPeppy, countOffset: 0);
        }

        private void AddUserToPeppyList(FBUser friend)
        {
            var item = Instantiate(this.friendSelectionPrefab).GetComponent<InterfaceFBSelectionItem>();
            this.InitItemBasics(item);
            item.RegisterEvents(friend);

            item.UserName = friend.FirstName;
            item.UserPic = friend.Picture;
            item.FbID = friend.FacebookID;

            this.itemListPeppy.Add(item);
        }

        /// <summary>
        /// Even indices go to x = 28 and odd indices to x = 266, and each row is index / 2 times
        /// -100 below y = -8. The division is on ints, so Floor changes nothing; index 4 gives (28,
        /// -208).
        /// </summary>
        private void PositionItems(List<InterfaceFBSelectionItem> items, int countOffset = 0)
        {
            for (int i = 0; i < items.Count; i++)
            {
                int listCount = countOffset + i;
                float hOffset = (listCount % 2 == 0) ? PopupAskFriends.ItemHStartOffset : PopupAskFriends.ItemHDist;
                float vOffset = PopupAskFriends.ItemVStartOffset + (Mathf.Floor(listCount / 2) * PopupAskFriends.ItemVDist);

                (items[i].transform as RectTransform).anchoredPosition = new Vector2(hOffset, vOffset);
            }

            this.AdjustScrollHeight();
        }

        private void AdjustScrollHeight()
        {
            // With 4 peppy items and hidden invitable items, totalItems is 5, giving Ceil(2.5) = 3
            // rows and a height of |3 × -100 - 8| = 308.
            int totalItems = 1 + this.itemListPeppy.Count; // 1 for the entry dummy
            if (this.UseInvitableFriends)
            {
                totalItems += this.itemListInvitable.Count;
            }

            float verticalSize = Mathf.Abs((Mathf.Ceil(totalItems / 2f) * ItemVDist) + ItemVStartOffset);
            RectTransform rt = this.scrollView.transform as RectTransform;
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, verticalSize);
            // Moves the content back to its anchored origin after each resize.
            rt.anchoredPosition3D = Vector3.zero;
        }

        private void OnPeppyFriendsChanged(List<FBUser> friendData)
        {
            // Only Ask mode rebuilds on friend updates. Peppy items are destroyed and recreated
            // from FbHandler.Friends, then the invitable items are shifted to follow the new peppy
            // count.
            if (this.data.state == AskFriendState.Ask)
            {
                this.ClearPeppyFriends();
                this.InitPeppyFriends();
                this.PositionItems(this.itemListInvitable, this.itemListPeppy.Count);
            }
        }

        private void ClearPeppyFriends()
        {
            // Unity's Destroy takes effect at the end of the frame, so the items leave the list at
            // once but leave the scene slightly later.
            this.itemListPeppy.ForEach(item => Destroy(item.gameObject));
            this.itemListPeppy.Clear();
        }

        private void ClearInvitableFriends()
        {
            this.itemListInvitable.ForEach(item => Destroy(item.gameObject));
            this.itemListInvitable.Clear();
        }

        /// <summary>
        /// Unsubscribing and destroying every item here means each enable starts with empty lists.
        /// </summary>
        protected override void OnDisable()
        {
            FbHandler.FriendsUpdated -= this.OnPeppyFriendsChanged;
            this.ClearPeppyFriends();
            this.ClearInvitableFriends();
            base.OnDisable();
        }

        protected override PopupDataBase GetDefaultParameters()
        {
            // Maps the popup type to its factory. Any other type fails the assertion and returns
            // null.
            Assert.IsTrue(FB.IsLoggedIn, "FB.IsLoggedIn");
            switch (this.type)
            {
                case PopupType.FBInvite:
                    return AskFriendsData.CreateInviteFriendsData();
                case PopupType.FBSendHearts:
                    return AskFriendsData.CreateGiveHeartsData();
                case PopupType.AskFriends:
                    return AskFriendsData.CreateAskForHeartsData();
            }

            Assert.IsTrue(false, "No default parameters in AskFriendsPu for pu type " + this.type);
            return null;
        }

        /// <summary>
        /// SetParent keeps the world position by default, so scale and local position are reset
        /// after parenting, and PositionItems sets the final spot. Every new item starts selected
        /// and reports toggles to OnFriendSelectionChanged.
        /// </summary>
        private void InitItemBasics(InterfaceFBSelectionItem item)
        {
            item.Selected = true;
            item.transform.SetParent(this.scrollView);
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;
            item.SelectionCallback = this.OnFriendSelectionChanged;
        }
    }
}
