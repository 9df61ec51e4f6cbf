/*
 * Popup listing inbox rows: unclaimed gifts, which are redeemed through a server call, and
 * Facebook heart requests to accept or to answer by sending. Awake subscribes to the
 * FacebookGifting events. Each received batch destroys every row, resizes the scroll content and
 * builds new rows, while each handled request removes one row. Rows live in the buttons
 * dictionary, and their vertical positions come from their index there. Claiming a gift shows a
 * spinner and redeems the code; on success it opens a gift effect popup built from the returned
 * goods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using I2.Loc;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Redeemable inbox entry. The rank fields stay -1 unless a tournament reward sets them; when
    /// tournamentRank is set, building the row overwrites giftId from tournamentGiftRank.
    /// </summary>
    public class UnclaimedRequest
    {
        public string redeemCode;
        public string productId;
        public int tournamentId;
        public string buttonLocTag;
        public string descriptionLocTag;
        public string avatarId;
        public string giftId;

        public int tournamentRank = -1;
        public int tournamentGiftRank = -1;
    }

    public class FacebookGiftingBehaviourData : PopupBase.PopupDataBase
    {
        /// <summary>
        /// Must be set before any row is removed, because DestroyRequestButton calls it without a
        /// null check, once per removed row.
        /// </summary>
        public Action decrementBubbleAction = null;
    }

    public class FacebookGiftingBehaviour : PopupBase
    {
        [SerializeField]
        private GameObject fbRequestPrefab;
        [SerializeField]
        private GameObject unclaimedRequestPrefab;

        [SerializeField]
        private RectTransform requestsAnchor;
        [SerializeField]
        private ScrollRectExtended scrollRect;
        /// <summary>
        /// Taken from the anchor's height in Awake; the scroll content is never made shorter than
        /// this.
        /// </summary>
        private float minScrollHeight;
        /// <summary>
        /// Row pitch: row i sits at y = -145 * i - 15, so the third row (index 2) is at -305.
        /// </summary>
        private static readonly float DistanceBetweenItems = 145.0f;
        private static readonly float BaseOffset = 15f;

        private FacebookGiftingBehaviourData data = null;

        /// <summary>
        /// Rows keyed by request id, or by dictionary key for unclaimed gifts. The count gives the
        /// index of the next row.
        /// </summary>
        private Dictionary<string, GameObject> buttons = new Dictionary<string, GameObject>();
        private static AudioController Audio { get { return AudioController.Instance; } }

        private static FBHandler FBHandler { get { return DataFramework.Instance.FBHandler; } }

        protected override void UpdatePopup(PopupDataBase newData)
        {
            Assert.IsTrue(newData is FacebookGiftingBehaviourData, "newData if FacebookGiftingBehaviourData");

            data = (FacebookGiftingBehaviourData)newData;
        }

        private void BuildRequestButtons(Dictionary<string, string> receivedHearts, Dictionary<string, string> requestedHearts, Dictionary<string, UnclaimedRequest> unclaimedRequests)
        {
            // clear dictionary
            foreach (var button in buttons)
            {
                Destroy(button.Value);
            }
            buttons.Clear();

            // Height is meant for every expected row: 2 received, 3 requested and 1 unclaimed give
            // 6 * 145 = 870, unless the minimum is larger. Facebook rows appear only after a name
            // lookup succeeds, so some of the counted rows may never be built.
            var newHeight = Mathf.Max(minScrollHeight, (receivedHearts.Count + requestedHearts.Count + unclaimedRequests.Count) * DistanceBetweenItems);
            requestsAnchor.sizeDelta = new Vector2(requestsAnchor.sizeDelta.x, newHeight);

            // Vector2.one scrolls the view back to the top.
            scrollRect.normalizedPosition = Vector2.one;

            // build new button list
            BuildUnclaimedButtonsForDictionary(unclaimedRequests, ClaimRequest);
            // Unclaimed rows were added synchronously and hold the top indices. These Facebook
            // rows are appended in whatever order their name lookups return.
            BuildFBButtonsForDictionary(receivedHearts, AcceptHeart, "fb_accept_description", "fb_accept_button");
            BuildFBButtonsForDictionary(requestedHearts, SendHeart, "fb_send_description", "fb_send_button");
        }

        private void AcceptHeart(string requestId, string userId)
        {
            // The row is removed at once, without waiting for the result; a failure only shows an
            // error popup.
            FBHandler.Gifting.AcceptHeart(userId, GiftingErrorCallback);
            DestroyRequestButton(requestId);
            Audio.PlayAudio(SoundEffectType.AcceptHeart);
        }

        private void SendHeart(string requestId, string userId)
        {
            FBHandler.Gifting.SendHeart(userId, GiftingErrorCallback);
            DestroyRequestButton(requestId);
            Audio.PlayAudio(SoundEffectType.SendHeart);
        }

        private void ClaimRequest(string requestId, UnclaimedRequest request)
        {
            // The spinner stays up until an error handler hides it, or until the gift effect popup
            // opens with HideSpinner.
            PopupManager.ShowSpinner = true;
            DataFramework.Instance.AwsLambda.RedeemGiftCode(request.redeemCode, result => OnClaimResult(request, result), OnClaimError, OnClaimException);
        }

        private void OnClaimResult(UnclaimedRequest request, LitJson.JsonData result)
        {
            // Uses Tournament5 when giftId is null. Enum.Parse throws on a giftId that is not a
            // GiftType name.
            var gift = GiftType.Tournament5;
            if (request.giftId != null)
            {
                gift = (GiftType)System.Enum.Parse(typeof(GiftType), request.giftId);
            }

            // Removes a row only if one is keyed by this redeem code; otherwise nothing is
            // removed.
            DestroyRequestButton(request.redeemCode);

            // The server result is passed through JSON text into the Goods type; a null result
            // leaves goods null.
            var goods = result != null ? LitJson.JsonMapper.ToObject<GameConfiguration.Product.Goods>(result.ToJson()) : null;
            var effectData = new GiftEffectData
            {
                gift = new GiftData
                {
                    giftType = gift,
                    goods = goods,
                    productId = request.productId
                },
                trackingType = GoodAquiredTracking.Inbox
            };

            Belrino.Mahjong.PopupManager.Instance.ShowPU(PopupType.GiftEffect, OpenFlags.HideSpinner, effectData);
        }

        private void OnClaimError(LitJson.JsonData error)
        {
            PopupManager.ShowSpinner = false;
            PopupManager.ShowErrorPU(ErrorType.Unknown);
        }

        private void OnClaimException(Exception exception)
        {
            PopupManager.ShowSpinner = false;
            PopupManager.ShowErrorPU(ErrorType.Unknown);
        }

        private void GiftingErrorCallback(ErrorType errorType)
        {
            // ErrorType.None means success, and nothing is shown.
            if (errorType != ErrorType.None)
            {
                PopupManager.ShowErrorPU(errorType);
            }
        }

        private void BuildUnclaimedButtonsForDictionary(Dictionary<string, UnclaimedRequest> dict, UnclaimedButtonEventHandler buttonEvent)
        {
            foreach (var unclaimedRequest in dict)
            {
                var requestID = unclaimedRequest.Key;
                var request = unclaimedRequest.Value;

                var inboxItem = Instantiate(unclaimedRequestPrefab);
                var inboxItemTransform = inboxItem.transform;

                inboxItemTransform.SetParent(requestsAnchor, false);
                // The index is the current row count, so rows stack in the order they are added.
                SetItemPosition(inboxItemTransform, buttons.Count);

                // Empty or missing localization tags fall back to generic request texts.
                var buttonText = string.IsNullOrEmpty(request.buttonLocTag) ? "pu_request_button" : request.buttonLocTag;
                var descriptionText = string.IsNullOrEmpty(request.descriptionLocTag) ? "pu_request_description" : request.descriptionLocTag;
                var description = ScriptLocalization.Get(descriptionText);

                if (request.tournamentRank != -1)
                {
                    // The rank is stored zero-based and shown one-based: rank 0 is written as 1
                    // into the description's placeholder.
                    description = string.Format(description, request.tournamentRank + 1);

                    // Gift ranks 0 to 3 map to Tournament1 to Tournament4; any other value,
                    // including the default -1, maps to Tournament5.
                    switch (request.tournamentGiftRank)
                    {
                        case 0: request.giftId = GiftType.Tournament1.ToString(); break;
                        case 1: request.giftId = GiftType.Tournament2.ToString(); break;
                        case 2: request.giftId = GiftType.Tournament3.ToString(); break;
                        case 3: request.giftId = GiftType.Tournament4.ToString(); break;
                        default: request.giftId = GiftType.Tournament5.ToString(); break;
                    }
                }

                var avatarId = string.IsNullOrEmpty(request.avatarId) ? "Unclaimed" : request.avatarId;
                var picture = Resources.Load<Sprite>("InboxPics/" + avatarId);
                // A missing avatar sprite falls back to the generic unclaimed picture.
                if (picture == null)
                {
                    picture = Resources.Load<Sprite>("InboxPics/Unclaimed");
                }

                var gift = GiftType.Tournament5;
                if (request.giftId != null)
                {
                    gift = (GiftType)System.Enum.Parse(typeof(GiftType), request.giftId);
                }

                var itemScript = inboxItem.GetComponent<InterfaceMessageItem>();
                itemScript.FbTag.SetPictureWithoutFrame(picture);
                // The lambda captures this iteration's requestID and request, so each button
                // claims its own entry.
                itemScript.UpdateInformation(description, ScriptLocalization.Get(buttonText), () =>
                {
                    buttonEvent(requestID, request);
                }, gift);

                buttons.Add(requestID, inboxItem);
            }
        }

        private void BuildFBButtonsForDictionary(ICollection<KeyValuePair<string, string>> dict, FBButtonEventHandler buttonEvent, string descriptionText, string buttonText)
        {
            // Copies the pairs into a list so they can be indexed. Keys are passed on as user ids
            // and values as request ids.
            var keys = dict.ToList();

            for (var i = 0; i < dict.Count; i++)
            {
                var req = keys[i];

                // A row is built only when the first name arrives; a failed lookup leaves no row.
                FBHandler.GetFirstName(
                    req.Key,
                    firstName => BuildFBButton(req.Key, req.Value, firstName, descriptionText, buttonText, buttonEvent),
                    error =>
                    {
                        // For a 404 on the name lookup, the request itself is deleted through
                        // FBAPICall, and the result is only logged.
                        if (error.Contains("404"))
                        {
                            FBHandler.FBAPICall(req.Value, HttpMethod.DELETE, null, rawResult =>
                            {
                                Debug.LogWarningFormat("Request of unknown user {0} deleted.", req.Key);
                            }, null);
                        }
                    }
                );
            }
        }

        private void BuildFBButton(string userID, string requestID, string userName, string descriptionText, string buttonText, FBButtonEventHandler buttonEvent)
        {
            GameObject newButton;
            // Reuses an existing row for the same request id, so a repeated callback updates that
            // row instead of adding another.
            if (buttons.ContainsKey(requestID))
            {
                newButton = buttons[requestID];
            }
            else
            {
                newButton = Instantiate(fbRequestPrefab);
                var newButtonTransform = newButton.transform;

                newButtonTransform.SetParent(requestsAnchor, false);
                SetItemPosition(newButtonTransform, buttons.Count);

                buttons.Add(requestID, newButton);
            }

            var itemScript = newButton.GetComponent<InterfaceMessageItem>();
            itemScript.UpdateInformation(string.Format(ScriptLocalization.Get(descriptionText), userName), ScriptLocalization.Get(buttonText), () =>
            {
                buttonEvent(requestID, userID);
            });

            // Skips loading a picture for the player's own id.
            if (userID != DataFramework.Instance.FBHandler.Me.FacebookID)
            {
                FBHandler.GetPicture(userID, sprite =>
                {
                    // The picture may arrive after the row has been destroyed; Unity's null check
                    // is true for destroyed objects, so the swap is skipped in that case.
                    if (itemScript.FbTag != null)
                        itemScript.FbTag.SwapPicture(sprite);
                }, null);
            }
        }

        private void DestroyRequestButton(string requestID)
        {
            // Unknown ids are ignored, so handling the same request twice removes only one row.
            if (buttons.ContainsKey(requestID))
            {
                Destroy(buttons[requestID]);
                buttons.Remove(requestID);
                data.decrementBubbleAction();

                // Lays the remaining rows out again from index 0, which closes the gap left by the
                // removed row.
                var count = 0;
                foreach (var button in buttons)
                {
                    SetItemPosition(button.Value.transform, count++);
                }
            }
        }

        private static void SetItemPosition(Transform trans, int index)
        {
            // The as-cast yields null for a plain Transform, so every row must be a UI object with
            // a RectTransform.
            var rt = trans as RectTransform;

            // Only y is set; x becomes 0.
            rt.anchoredPosition = new Vector2
            {
                y = (DistanceBetweenItems * -index) - BaseOffset
            };
        }

        private void Awake()
        {
            Assert.IsTrue(fbRequestPrefab != null, "fbRequestPrefab != null");
            Assert.IsTrue(unclaimedRequestPrefab != null, "unclaimedRequestPrefab != null");
            Assert.IsTrue(requestsAnchor != null, "requestsAnchor != null");
            Assert.IsTrue(FBHandler != null, "fbHandler != null");

            FacebookGifting.OnRequestsReceivedEvent += BuildRequestButtons;
            FacebookGifting.OnRequestHandledEvent += DestroyRequestButton;

            // Read before any rebuild resizes the anchor, so it keeps the height from the layout.
            minScrollHeight = requestsAnchor.sizeDelta.y;
        }

        private void OnDestroy()
        {
            // The events are static, so they must be removed here, or they would keep calling into
            // the destroyed popup.
            FacebookGifting.OnRequestsReceivedEvent -= BuildRequestButtons;
            FacebookGifting.OnRequestHandledEvent -= DestroyRequestButton;
        }

        private void OpenInvitePu()
        {
            PopupManager.ShowPU(PopupType.FBInvite, OpenFlags.KeepLevelUI);
        }

        public void OnFbButtonPressed()
        {
            // Logs the player in first when needed. A successful login opens the invite popup; a
            // failed one shows the no-connection error.
            if (FB.IsLoggedIn)
            {
                OpenInvitePu();
            }
            else
            {
                FBHandler.Login(OpenInvitePu, () =>
                {
                    PopupManager.ShowErrorPU(ErrorType.NoInternetConnection);
                });
            }
        }
    }
}
