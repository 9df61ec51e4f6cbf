/*
 * Fills one shop tile from caller-supplied values: texts, icon, background and banner sprites, a
 * special icon and a click action. It also implements `ILockableSpriteButton`, so a lock overlay
 * can be switched from outside, for example by the free-heart ad logic. `UpdateItem` always hides
 * the unlimited-hearts banner. `CheckUnlimitedHearBanner` must be called afterwards to show it for
 * a timed heart good. `Awake` asserts most of the serialized references and clears the heart
 * amount text.
 */
namespace Belrino.Mahjong
{
    using I2.Loc;
    using TMPro;
    using UnityEngine;
    using UnityEngine.Assertions;
    using UnityEngine.UI;

    public class ShopItem : MonoBehaviour, ILockableSpriteButton
    {

        /// <summary>
        /// Selects one of three serialized background sprites in `UpdateItem`.
        /// </summary>
        public enum BackgroundType
        {
            Gold,
            Heart,
            HeartGolden
        }

        /// <summary>
        /// Selects the tag banner sprite; `None` hides the banner only when the banner text is also
        /// empty.
        /// </summary>
        public enum BannerType
        {
            None,
            Red,
            Green
        }

        /// <summary>
        /// Picks which extra icon is shown: none, ad-watch or Facebook.
        /// </summary>
        public enum SpecialIconType
        {
            None,
            Ad,
            Facebook
        }

        [SerializeField] private SpriteRenderer background;
        [SerializeField] private Button button;
        [SerializeField] private TMP_Text priceText;
        [SerializeField] private SpriteRenderer icon;
        [SerializeField] private TMP_Text iconText;
        [SerializeField] private SpriteRenderer tagBanner;
        [SerializeField] private TMP_Text tagBannerText;
        [SerializeField] private GameObject heartBanner;
        [SerializeField] private TMP_Text heartHoursText;
        [SerializeField] private TMP_Text heartIconText;
        [SerializeField] private SpriteRenderer adWatchRenderer;
        [SerializeField] private SpriteRenderer facebookRenderer;
        [SerializeField] private Sprite goldBackgroundSprite;
        [SerializeField] private Sprite heartBackgroundSprite;
        [SerializeField] private Sprite heartGoldenBackgroundSprite;
        [SerializeField] private Sprite redBannerSprite;
        [SerializeField] private Sprite greenBannerSprite;
        [SerializeField] private GameObject decorations;
        /// <summary>
        /// Overlay object whose active state mirrors `Locked`.
        /// </summary>
        [SerializeField] private GameObject locked;

        private bool isLocked;

        public TMP_Text IconText {get { return iconText; }}
        public TMP_Text PriceText {get { return priceText; }}
        public TMP_Text HeartIconText { get { return heartIconText; } }

        private static GameConfigBehaviour GameConfig { get { return DataFramework.Instance.GameConfig; } }

        public bool Locked
        {
            get { return isLocked; }
            set
            {
                // Only toggles the overlay on an actual change, so repeated sets cost nothing.
                if (isLocked != value)
                {
                    isLocked = value;
                    locked.SetActive(value);
                }
            }
        }

        public Button Button { get { return button; } }

        public void UpdateItem(Sprite icon, BackgroundType backgroundType, BannerType bannerType, string iconText, string tagBannerText, string priceText, UnityEngine.Events.UnityAction action, string heartAmountText = "", SpecialIconType specialIconType = SpecialIconType.None)
        {
            this.tagBannerText.text = tagBannerText;
            this.iconText.text = iconText;
            this.priceText.text = priceText;
            // Empty text, the default, hides the heart amount label entirely.
            if (heartAmountText.Length > 0) {
                heartIconText.gameObject.SetActive(true);
                heartIconText.text = heartAmountText;
            } else {
                heartIconText.gameObject.SetActive(false);
            }
            this.icon.sprite = icon;

            switch (bannerType)
            {
                case BannerType.None:
                    tagBanner.gameObject.SetActive(false);
                    break;

                case BannerType.Red:
                    tagBanner.gameObject.SetActive(true);
                    tagBanner.sprite = redBannerSprite;
                    break;

                case BannerType.Green:
                    tagBanner.gameObject.SetActive(true);
                    tagBanner.sprite = greenBannerSprite;
                    break;
            }

            // Text overrides the banner type for visibility: `None` with text still shows the
            // banner using the last sprite, and `Red` or `Green` with empty text hides it.
            if (tagBannerText.Length == 0)
            {
                tagBanner.gameObject.SetActive(false);
            }
            else
            {
                tagBanner.gameObject.SetActive(true);
            }

            switch (backgroundType)
            {
                case BackgroundType.Gold:
                    background.sprite = goldBackgroundSprite;
                    break;
                case BackgroundType.Heart:
                    background.sprite = heartBackgroundSprite;
                    break;
                case BackgroundType.HeartGolden:
                    background.sprite = heartGoldenBackgroundSprite;
                    break;

            }

            // Each special icon is set every call, so at most one is active and `None` hides both.
            adWatchRenderer.gameObject.SetActive(specialIconType == SpecialIconType.Ad);
            facebookRenderer.gameObject.SetActive(specialIconType == SpecialIconType.Facebook);

            // Clears earlier runtime listeners so a reused tile fires only the latest action.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                action();
            });

            // Reset on every update, so a banner from earlier product data does not remain.
            heartBanner.SetActive(false);
        }

        public void CheckUnlimitedHearBanner(GameConfiguration.Product.Goods.Good heartGood)
        {
            if (heartGood != null && heartGood.count > 0)
            {
                // A good with zero duration leaves the banner hidden; for example 2 hours shows
                // "2" followed by the localized short hour suffix.
                double heartGoodHours = heartGood.duration.GetTimeSpan().TotalHours;
                heartBanner.SetActive(heartGoodHours > 0);
                heartHoursText.text = heartGoodHours + ScriptLocalization.Get("hour_short");
            }
        }

        private void Awake()
        {
            Assert.IsTrue(priceText != null, "costsText != null");
            Assert.IsTrue(button != null, "buyButton != null");
            Assert.IsTrue(icon != null, "goldIcon != null");
            Assert.IsTrue(iconText != null, "coinAmountText != null");
            Assert.IsTrue(tagBanner != null, "tagBanner != null");
            Assert.IsTrue(tagBannerText != null, "tagText != null");
            Assert.IsTrue(adWatchRenderer != null, "adWatchRenderer != null");
            Assert.IsTrue(facebookRenderer != null, "facebookRenderer != null");
            Assert.IsTrue(decorations != null, "decorations != null");
            Assert.IsTrue(locked != null, "locked != null");
            // Starts blank until `UpdateItem` supplies a heart amount.
            heartIconText.text = string.Empty;
        }
    }
}
