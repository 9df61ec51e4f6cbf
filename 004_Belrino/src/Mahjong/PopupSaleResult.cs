/*
 * Shows the result of a purchase from SaleResultData. UpdatePopup sets localized header and result
 * text, takes the data's close callback, and shows or hides a goods box with an icon and amount,
 * resizing the background to match. OnEnable plays a delayed purchase sound when the data marks
 * success, so UpdatePopup has to run before the popup is enabled.
 */
using Belrino.Extension;
using I2.Loc;
using TMPro;
using UnityEngine.Assertions;
using UnityEngine;

namespace Belrino.Mahjong
{
    public class PopupSaleResult : PopupBase
    {
        /// <summary>
        /// Background height used when the goods box is shown; heightBoxOff is used when it is
        /// hidden.
        /// </summary>
        [SerializeField]
        float heightBoxOn;

        [SerializeField]
        float heightBoxOff;

        [SerializeField]
        TextMeshProUGUI resultText;

        [SerializeField]
        TextMeshProUGUI headerText;

        [SerializeField]
        RectTransform background;

        [SerializeField]
        Transform goodsBox;

        [SerializeField]
        Transform goodsIconAnchor;

        [SerializeField]
        TextMeshProUGUI amountText;

        SaleResultData data;

        static AudioController Audio { get { return AudioController.Instance; } }

        protected override void UpdatePopup(PopupDataBase newData)
        {
            Assert.IsTrue(newData is SaleResultData, "data is SaleResultData");

            // Removes the icon left from a previous showing before a new one is reparented here.
            goodsIconAnchor.gameObject.ClearChildren();

            data = (SaleResultData)newData;

            resultText.text = ScriptLocalization.Get(data.I2Text);
            headerText.text = ScriptLocalization.Get(data.I2Header);

            OnClose = data.onClose;

            UpdateGoodsBox();
        }

        void ResizeWindow(float height)
        {
            // Only the height changes; the current width is kept.
            var backgroundSize = background.sizeDelta;
            background.sizeDelta = new Vector2(backgroundSize.x, height);
        }

        void UpdateGoodsBox()
        {
            // Null or empty amount text hides the box, and data.goodsIcon is then not used.
            if(string.IsNullOrEmpty(data.amountText))
            {
                goodsBox.gameObject.SetActive(false);
                ResizeWindow(heightBoxOff);
            }
            else
            {
                goodsBox.gameObject.SetActive(true);
                ResizeWindow(heightBoxOn);

                // The icon is moved rather than copied, so it now lives under the anchor and the
                // next UpdatePopup clears it.
                data.goodsIcon.transform.SetParent(goodsIconAnchor);
                // Zero position and unit scale centre the icon on the anchor, whatever transform
                // it had before.
                data.goodsIcon.transform.localPosition = Vector3.zero;
                data.goodsIcon.transform.localScale = Vector3.one;

                amountText.text = data.amountText;
            }
        }

        void Awake()
        {
            Assert.IsTrue(resultText != null, "resultText != null");
            Assert.IsTrue(headerText != null, "headerText != null");
            Assert.IsTrue(background != null, "background != null");
            Assert.IsTrue(goodsBox != null, "goodsBox != null");
            Assert.IsTrue(goodsIconAnchor != null, "goodsIconAnchor != null");
            Assert.IsTrue(amountText != null, "amountText != null");
        }

        void OnEnable()
        {
            if (data.success)
            {
                // The sound starts 0.2 s after enabling.
                Audio.PlayAudioDelayed(SoundEffectType.GoldBought, 0.2f);
            }
        }
    }
}
