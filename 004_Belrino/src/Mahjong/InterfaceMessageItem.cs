/*
 * Inbox row view holding a picture tag, message and button labels, a button, and a top and bottom
 * frame image for each gift kind. UpdateInformation writes both labels and adds the click handler.
 * Unless the gift is None, it also enables the matching pair of images. Awake asserts only the
 * tag, the labels and the button; the frame images are not checked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class InterfaceMessageItem : MonoBehaviour
    {
        #region Getter & Setter

        /// <summary>
        /// Exposes the picture tag so callers can set or swap its sprite.
        /// </summary>
        public FBTag FbTag
        {
            get
            {
                return fbTag;
            }
        }

        #endregion

        [SerializeField]
        private FBTag fbTag;

        [SerializeField]
        private TMP_Text messageTextField;

        [SerializeField]
        private TMP_Text buttonTextField;

        [SerializeField]
        private Button button;

        [SerializeField]
        private Image top_Facebook;

        [SerializeField]
        private Image top_Support;

        [SerializeField]
        private Image bottom_Facebook;

        [SerializeField]
        private Image bottom_Support;

        [SerializeField]
        private Image top_Tournament1;

        [SerializeField]
        private Image bottom_Tournament1;

        [SerializeField]
        private Image top_Tournament2;

        [SerializeField]
        private Image bottom_Tournament2;

        [SerializeField]
        private Image top_Tournament3;

        [SerializeField]
        private Image bottom_Tournament3;

        [SerializeField]
        private Image top_Tournament4;

        [SerializeField]
        private Image bottom_Tournament4;

        [SerializeField]
        private Image top_Tournament5;

        [SerializeField]
        private Image bottom_Tournament5;

        /// <summary>
        /// The gift defaults to None, which leaves every frame image as it was.
        /// </summary>
        public void UpdateInformation(string messageText, string buttonText, UnityAction action, GiftType gift = GiftType.None)
        {
            messageTextField.text = messageText;
            buttonTextField.text = buttonText;
            AddButtonAction(action);

            if (gift != GiftType.None)
            {
                // Only turns a pair on; nothing in this class turns a pair off again.
                ActiveGiftGraphic(gift);
            }
        }

        private void ActiveGiftGraphic(GiftType gift)
        {
            switch (gift)
            {
                case GiftType.Tournament1:
                    top_Tournament1.enabled = true;
                    bottom_Tournament1.enabled = true;
                    break;
                case GiftType.Tournament2:
                    top_Tournament2.enabled = true;
                    bottom_Tournament2.enabled = true;
                    break;
                case GiftType.Tournament3:
                    top_Tournament3.enabled = true;
                    bottom_Tournament3.enabled = true;
                    break;
                case GiftType.Tournament4:
                    top_Tournament4.enabled = true;
                    bottom_Tournament4.enabled = true;
                    break;
                case GiftType.Tournament5:
                    top_Tournament5.enabled = true;
                    bottom_Tournament5.enabled = true;
                    break;
                case GiftType.Facebook:
                    top_Facebook.enabled = true;
                    bottom_Facebook.enabled = true;
                    break;
                case GiftType.Support:
                    top_Support.enabled = true;
                    bottom_Support.enabled = true;
                    break;
                // Gift types not listed above show the fifth tournament frame and log the value.
                default:
                    {
                        top_Tournament5.enabled = true;
                        bottom_Tournament5.enabled = true;
                        Logger.Log(Logger.LogCode.GiftProductNull, "Not supported gift", gift.ToString());
                        break;
                    }
            }
        }

        public void AddButtonAction(UnityAction action)
        {
            // AddListener appends, so each call adds another handler next to the existing ones
            // rather than replacing them.
            button.onClick.AddListener(action);
        }

        private void Awake()
        {
            Assert.IsTrue(fbTag != null, "fbTag != null");
            Assert.IsTrue(messageTextField != null, "messageTextField != null");
            Assert.IsTrue(buttonTextField != null, "buttonTextField != null");
            Assert.IsTrue(button != null, "button != null");
        }
    }
}
