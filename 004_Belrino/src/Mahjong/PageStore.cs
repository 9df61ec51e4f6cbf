using TMPro;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    /// <summary>
    /// The store page: gold and heart items, the current special offer and short toasts that explain
    /// why a store button does nothing yet.
    /// </summary>
    public class PageStore : UIPageBase
    {
        private const float ToastDuration = 2.5f;

        /// <summary>
        /// Grid steps of the store items, three to a row, rows going down.
        /// </summary>
        public static readonly Vector2 DistanceBetweenItems = new Vector2(230f, -280f);

        [SerializeField] private SpecialOffer specialOffer;
        [SerializeField] private GameObject toast;
        [SerializeField] private TMP_Text toastText;
        [SerializeField] private IAPItemManager goldItems;
        [SerializeField] private HeartItemManager heartItems;

        /// <summary>
        /// Shows the text for a while; a new toast replaces the one shown.
        /// </summary>
        public void ShowToast(string text)
        {
            toastText.text = text;
            toast.SetActive(true);
            CancelInvoke("HideToast");
            Invoke("HideToast", ToastDuration);
        }

        /// <summary>
        /// Shows the offer, or hides the offer view for null. An ending offer clears itself through
        /// the handler.
        /// </summary>
        public void InitSpecialOffer(OffersConfiguration.OfferWrapper offer, SpecialOfferHandler handler)
        {
            specialOffer.Init(offer);
            specialOffer.EndOfferAction = offer == null ? (System.Action)null : () => handler.SetOffer(null);
        }

        public void FocusGold()
        {
            Focus(goldItems);
        }

        public void FocusHearts()
        {
            Focus(heartItems);
        }

        /// <summary>
        /// Shown: the heart items (out of gold, they point at the gold packs) and the gold packs.
        /// </summary>
        public override void OnScreenScrolledIn()
        {
            heartItems.CreateHeartPackages(FocusGold, ShowToast);
            goldItems.CreateGoldPackages();
        }

        /// <summary>
        /// Scrolls the page so the items start at its top.
        /// </summary>
        private void Focus(Component items)
        {
            scrollContent.anchoredPosition = new Vector2(scrollContent.anchoredPosition.x, -((RectTransform)items.transform).anchoredPosition.y);
        }

        private void HideToast()
        {
            toast.SetActive(false);
        }

        protected override void Awake()
        {
            base.Awake();

            Assert.IsTrue(specialOffer != null, "specialOffer != null");
            Assert.IsTrue(toast != null, "toast != null");
            Assert.IsTrue(toastText != null, "toastText != null");
            Assert.IsTrue(goldItems != null, "goldItems != null");
            Assert.IsTrue(heartItems != null, "heartItems != null");

            toast.SetActive(false);
        }
    }
}
