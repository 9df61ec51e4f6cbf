/*
 * Drives one selectable profile item, either a profile picture or a frame, in a selection list.
 * UpdateWithData stores the item data and a refresh callback, then shows the item previewed
 * against the user's current picture or frame. It refuses items whose sprites fail to load or
 * whose unlock value is out of range, and then calls UpdateButton. UpdateButton turns the lock,
 * purchase and selection state into visuals and a single click handler: use, buy, or explain the
 * lock. Using or buying changes the shared user data in DataFramework and then re-runs the
 * refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using I2.Loc;

namespace Belrino.Mahjong
{
    public class ProfileSelectionObject : MonoBehaviour
    {
        private const string PicturesPath = "Avatars";
        private const string FramesPath = "Frames";
        private const string UnlockDescriptionWorldProgressLocTag = "pu_message_unlockWorldProgress";

        private const string CollectedTag = "pu_profile_collected";
        private const string LockedTag = "pu_profile_locked";
        private const string SelectedTag = "pu_profile_selected";

        [SerializeField]
        private Material grayscaleMaterial = null;
        [SerializeField]
        private Image picture = null;
        [SerializeField]
        private Image frame = null;
        [SerializeField]
        private TMP_Text description = null;
        [SerializeField]
        private Button button = null;
        [SerializeField]
        private GameObject usedGO = null;
        [SerializeField]
        private Image lockedImage = null;
        [SerializeField]
        private Image selectedBG = null;
        [SerializeField]
        private GameObject newGO = null;

        /// <summary>
        /// Callback supplied by the owner, run after this item is applied so the other items can
        /// refresh their selected state.
        /// </summary>
        private Action updateAction;
        private ProfileSelectionData data;

        private static GameConfigBehaviour GameConfig
        {
            get
            {
                return DataFramework.Instance.GameConfig;
            }
        }

        private static UserDataBehaviour UserData
        {
            get
            {
                return DataFramework.Instance.UserData;
            }
        }

        private static VirtualGoodsHandler VGHandler
        {
            get
            {
                return DataFramework.Instance.VirtualGoodsHandler;
            }
        }

        /// <summary>
        /// Stores the callback even when data is null, so a null call still replaces it. Returns
        /// false without touching the button when data is null, a sprite is missing, or
        /// IsUnlockable rejects the item. A successful purchase calls this again to redraw the
        /// item.
        /// </summary>
        public bool UpdateWithData(Action updateAction, ProfileSelectionData data)
        {
            this.updateAction = updateAction;
            if (data == null)
            {
                return false;
            }

            this.data = data;

            bool success = UpdatePictureAndFrame();
            if (!success)
            {
                return false;
            }

            bool isUnlockable = IsUnlockable(data);
            if (!isUnlockable)
            {
                return false;
            }

            UpdateButton();

            return true;
        }

        public void UpdateButton()
        {
            Assert.IsTrue(data != null, "data != null");

            bool isUsed = IsUsed();
            bool isUnlocked = IsUnlocked(data);
            bool isBought = IsBought();
            
            // Locked items draw both images with the grayscale material, and unlocked ones clear
            // it back to the default material.
            picture.material = frame.material = isUnlocked ? null : grayscaleMaterial;
            usedGO.SetActive(isUsed);
            selectedBG.enabled = isUsed;
            lockedImage.enabled = !isUnlocked;

            // make sure the text shown makes sense
            if (isUnlocked && isBought && !isUsed)
            {
                // Reached for owned items that are not in use. Owned items that are in use fall
                // through to the last branch and show the selected text.
                description.text = ScriptLocalization.Get(CollectedTag);
            }
            else if (isUnlocked && !isBought) // not bought yet
            {
                // Unbought but unlocked items show their price with a coin sprite, e.g. GoldPrice
                // 250 becomes "250 <sprite="ShopCoin" index=0>".
                description.text = data.GoldPrice.ToString() + " <sprite=\"ShopCoin\" index=0>";
            }
            else if(!isUnlocked) // locked
            {
                description.text = ScriptLocalization.Get(LockedTag);
            }
            else if (isUsed)
            {
                description.text = ScriptLocalization.Get(SelectedTag);
            }

            // The "new" badge follows ProfileObserver, not the state computed above.
            newGO.SetActive(DataFramework.Instance.ProfileObserver.IsMarkedAsNew(data));

            // Clearing first keeps repeated UpdateButton calls from stacking handlers, so each
            // click runs exactly one action.
            button.onClick.RemoveAllListeners();
            if (isUnlocked)
            {
                if(isBought)
                {
                    button.onClick.AddListener(OnUseButtonClicked);
                }
                else
                {
                    button.onClick.AddListener(OnBuyButtonClicked);
                }
            }
            else
            {
                button.onClick.AddListener(OnLockedButtonClicked);
            }
        }

        /// <summary>
        /// For WorldProgress items, checks that UnlockValue is a valid index into the user's world
        /// list, which IsUnlocked then indexes directly. With 3 worlds, an UnlockValue of 2 passes
        /// and 3 fails. Every other unlock type is accepted.
        /// </summary>
        public static bool IsUnlockable(ProfileSelectionData data)
        {
            Assert.IsTrue(data != null, "data != null");

            switch (data.UnlockType)
            {
                case ProfileSelectionUnlockType.WorldProgress:
                    return data.UnlockValue < UserData.Progress.Worlds.Count;
            }

            return true;
        }

        /// <summary>
        /// Previews the item together with the user's current other half: a frame item keeps the
        /// current picture, and a picture item keeps the current frame. Returns false if either
        /// sprite failed to load.
        /// </summary>
        private bool UpdatePictureAndFrame()
        {
            Assert.IsTrue(data != null, "data != null");
            
            switch (data.ContentType)
            {
                case ProfileSelectionContentType.Frame:
                    picture.sprite = LoadSprite(PicturesPath, UserData.Settings.ProfilePictureSpriteId);
                    frame.sprite = LoadSprite(FramesPath, data.ContentValue);
                    break;

                case ProfileSelectionContentType.Picture:
                    picture.sprite = LoadSprite(PicturesPath, data.ContentValue);
                    frame.sprite = LoadSprite(FramesPath, UserData.Settings.ProfileBorderSpriteId);
                    break;

                default:
                    picture.sprite = LoadSprite(PicturesPath, UserData.Settings.ProfilePictureSpriteId);
                    frame.sprite = LoadSprite(FramesPath, UserData.Settings.ProfileBorderSpriteId);
                    break;
            }

            return picture.sprite != null && frame.sprite != null;
        }

        /// <summary>
        /// An item is in use when its ContentValue equals the id stored in settings for its content
        /// type. Other content types never count as in use.
        /// </summary>
        private bool IsUsed()
        {
            switch (data.ContentType)
            {
                case ProfileSelectionContentType.Frame:
                    return UserData.Settings.ProfileBorderSpriteId == data.ContentValue;

                case ProfileSelectionContentType.Picture:
                    return UserData.Settings.ProfilePictureSpriteId == data.ContentValue;
            }

            return false;
        }

        /// <summary>
        /// Writes the chosen id into the user settings, runs the refresh callback, and then syncs
        /// the profile one frame later through WaitOneFrame.
        /// </summary>
        private void OnUseButtonClicked()
        {
            switch (data.ContentType)
            {
                case ProfileSelectionContentType.Frame:
                    UserData.Settings.ProfileBorderSpriteId = data.ContentValue;
                    break;

                case ProfileSelectionContentType.Picture:
                    UserData.Settings.ProfilePictureSpriteId = data.ContentValue;
                    break;
            }

            updateAction();

            StartCoroutine(WaitOneFrame(() =>
            {
                DataFramework.Instance.UserData.SyncUserProfile(string.Empty);
            }));
        }

        /// <summary>
        /// Yielding null suspends the coroutine until the next frame, so the action runs one frame
        /// after the call.
        /// </summary>
        IEnumerator WaitOneFrame(Action action)
        {
            yield return null;

            action();
        }

        private void OnBuyButtonClicked()
        {
            Assert.IsTrue(data != null, "data != null");

            // Builds a one-off product containing only this item. For example, a Frame with
            // ContentValue 7 gets the id "Frame:7" and a gold price of GoldPrice.
            var goods = new GameConfiguration.Product.Goods();
            switch (data.ContentType)
            {
                case ProfileSelectionContentType.Frame:
                    goods.frameIds.Add(data.ContentValue);
                    break;
                case ProfileSelectionContentType.Picture:
                    goods.pictureIds.Add(data.ContentValue);
                    break;
            }

            GameConfiguration.Product product = new GameConfiguration.Product()
            {
                id = string.Format("{0}:{1}", data.ContentType, data.ContentValue),
                price = new GameConfiguration.Product.Price()
                {
                    gold = data.GoldPrice,
                },
                goods = goods,
            };
            
            // Insufficient funds opens the shop popup. A successful purchase redraws this item.
            // Any other response is ignored.
            switch (VGHandler.BuyProduct(product, GoodAquiredTracking.Silent, false))
            {
                case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.InsufficentQuantity:
                    PopupManager.Instance.ShowPU(PopupType.Shop, OpenFlags.None, 
                        new ShopPopupData());
                    break;

                case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.Successful:
                    UpdateWithData(updateAction, data);
                    break;
            }
        }

        /// <summary>
        /// Only WorldProgress locks show a message. It is the localized unlock template with the
        /// world name filled in, read from the config world at index UnlockValue - 1. Other unlock
        /// types do nothing on click.
        /// </summary>
        private void OnLockedButtonClicked()
        {
            switch (data.UnlockType)
            {
                case ProfileSelectionUnlockType.WorldProgress:
                    string worldName = ScriptLocalization.Get(string.Format("worldName_{0}",
                        GameConfig.Worlds[data.UnlockValue - 1].worldName));
                    string messageTemplate = ScriptLocalization.Get(UnlockDescriptionWorldProgressLocTag);

                    MessageData messageData = new MessageData()
                    {
                        messageType = PopupMessageType.Notice,
                        uniqueMessage = string.Format(messageTemplate, worldName)
                    };

					PopupManager.Instance.ShowPU(PopupType.Message, OpenFlags.None, messageData);
                    break;
            }
        }

       /// <summary>
       /// Reads the Unlocked flag of the user's world at index UnlockValue. UpdateWithData calls
       /// IsUnlockable first, which keeps that index in range. Other unlock types always count as
       /// unlocked.
       /// </summary>
       public static bool IsUnlocked(ProfileSelectionData data)
        {
            Assert.IsTrue(data != null, "data != null");
            
            switch (data.UnlockType)
            {
                case ProfileSelectionUnlockType.WorldProgress:
					return UserData.Progress.Worlds[data.UnlockValue].Unlocked;
            }

            return true;
        }

        /// <summary>
        /// Ownership is stored as JSON int arrays in progress data. For example, BoughtFrames
        /// "[3,7]" makes frame 7 bought. Items priced at zero or less, and unknown content types,
        /// count as bought.
        /// </summary>
        private bool IsBought()
        {
            Assert.IsTrue(data != null, "data != null");

            // if its free, shortcut result to true
            if (data.GoldPrice <= 0)
            {
                return true;
            }

            switch (data.ContentType)
            {
                case ProfileSelectionContentType.Frame:
                    return JsonMapper.ToObject<int[]>(UserData.Progress.BoughtFrames).ToList().Contains(data.ContentValue);

                case ProfileSelectionContentType.Picture:
                    return JsonMapper.ToObject<int[]>(UserData.Progress.BoughtPictures).ToList().Contains(data.ContentValue);
            }

            return true;
        }

        /// <summary>
        /// Checks that every serialized reference was assigned in the inspector before any update
        /// touches it.
        /// </summary>
        private void Awake()
        {
            Assert.IsTrue(grayscaleMaterial != null, "grayscaleMaterial != null");
            Assert.IsTrue(picture != null, "picture != null");
            Assert.IsTrue(frame != null, "frame != null");
            Assert.IsTrue(button != null, "normalButton != null");
            Assert.IsTrue(usedGO != null, "usedGO != null");
            Assert.IsTrue(lockedImage != null, "lockedImage != null");
            Assert.IsTrue(description != null, "description != null");
            Assert.IsTrue(newGO != null, "newGO != null");
            Assert.IsTrue(selectedBG != null, "selectedBG != null");
        }

        /// <summary>
        /// Sprites come from Resources under "&lt;path&gt;/&lt;id&gt;", e.g. "Frames/7". The
        /// special Facebook picture id in the pictures path returns the user's downloaded picture
        /// instead.
        /// </summary>
        private static Sprite LoadSprite(string path, int id)
        {
            // handle FB pic (custom picture) case
            if (path == PicturesPath && id == UserProfile.FacebookProfilePictureId)
            {
                return InterfaceUserPic.FBPic;
            }

            return Resources.Load<Sprite>(string.Format("{0}/{1}", path, id));
        }

        /// <summary>
        /// Looks a product up by id in the game configuration and asserts that it exists.
        /// </summary>
        private static GameConfiguration.Product GetProduct(string productId)
        {
            var result = GameConfig.GameConfiguration.GetProductById(productId);
            Assert.IsTrue(result != null, "product != null");

            return result;
        }
    }
}
