/*
 * Shows a single reward icon: one goods sprite, a gold denomination, unlimited hearts, or a
 * souvenir image, with an optional count and duration label. GiftBox uses it both for flying icons
 * and for the collection items they land on. Setters update child objects right away, so the order
 * in which they are set matters: IconType hides the souvenir image, which SouvenirSprite then
 * shows. The gold group is optional; whenever the gold object is missing, the code skips the gold
 * sprites and the gold count label.
 */
namespace Belrino.Mahjong {
    using TMPro;

    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Assertions;
    using UnityEngine.Serialization;

    public class InterfaceReward : MonoBehaviour {
        [SerializeField]
        private GameObject container = null;
        [SerializeField]
        private GameObject good = null;
        [SerializeField]
        private TMP_Text amountText = null;
        [SerializeField]
        private GameObject amountObject = null;
        [SerializeField]
        private Image background = null;

        [SerializeField]
        private GameObject powerUpHint = null;
        [SerializeField]
        private GameObject powerUpShuffle = null;
        [SerializeField]
        private GameObject powerUpBomb = null;
        [SerializeField]
        private GameObject powerUpTime = null;
        [SerializeField]
        private GameObject boostHighlight = null;
        [SerializeField]
        private GameObject boostBombs = null;
        [SerializeField]
        private GameObject boostScore = null;
        [SerializeField]
        private GameObject spinToken = null;

        [SerializeField]
        private GameObject gold = null;
        [SerializeField]
        private GameObject gold1 = null;
        [SerializeField]
        private GameObject gold10 = null;
        [SerializeField]
        private GameObject gold100 = null;
        [SerializeField]
        private GameObject gold1000 = null;
        [SerializeField]
        private GameObject unlimitedHearts = null;
        [SerializeField]
        private TMP_Text amountTextGold = null;
        [FormerlySerializedAs("amountTextUnlimitedHearts")] [SerializeField]
        private TMP_Text durationText = null;

        [SerializeField]
        private Image souvenir = null;

        /// <summary>
        /// The last value written through Amount; zero until then.
        /// </summary>
        int amount;
        /// <summary>
        /// Stored by the Duration setter, truncated to two decimals, and used only to build its
        /// label.
        /// </summary>
        private float durationHours;

        private IconType iconType;
        private Sprite souvenirSprite;

        /// <summary>
        /// Asserts that the type is supported, then activates only the child that matches it. Any
        /// gold type shows the gold group and its one denomination sprite; every other type shows
        /// the goods group. The souvenir image is always hidden here.
        /// </summary>
        public IconType IconType {
            set {
                iconType = value;
                bool goldMode = iconType == IconType.Gold || iconType == IconType.Gold10 || iconType == IconType.Gold100 || iconType == IconType.Gold1000;
                Assert.IsTrue(goldMode
                              || iconType == IconType.PowerUpHint
                              || iconType == IconType.PowerUpShuffle
                              || iconType == IconType.PowerUpBomb
                              || iconType == IconType.PowerUpTime
                              || iconType == IconType.BoostHighlight
                              || iconType == IconType.BoostBombs
                              || iconType == IconType.BoostScore
                              || iconType == IconType.Souvenier
                              || iconType == IconType.SpinToken
                              || iconType == IconType.UnlimitedHearts, "Unsupported Icon type" + iconType);

                powerUpHint.SetActive(iconType == IconType.PowerUpHint);
                powerUpShuffle.SetActive(iconType == IconType.PowerUpShuffle);
                powerUpBomb.SetActive(iconType == IconType.PowerUpBomb);
                powerUpTime.SetActive(iconType == IconType.PowerUpTime);
                boostHighlight.SetActive(iconType == IconType.BoostHighlight);
                boostBombs.SetActive(iconType == IconType.BoostBombs);
                boostScore.SetActive(iconType == IconType.BoostScore);
                spinToken.SetActive(iconType == IconType.SpinToken);

                if (souvenir != null) {
                    souvenir.gameObject.SetActive(false);
                }

                good.SetActive(!goldMode);
                unlimitedHearts.SetActive(iconType == IconType.UnlimitedHearts);
                if (gold != null) {
                    gold.SetActive(goldMode);
                    gold1.SetActive(iconType == IconType.Gold);
                    gold10.SetActive(iconType == IconType.Gold10);
                    gold100.SetActive(iconType == IconType.Gold100);
                    gold1000.SetActive(iconType == IconType.Gold1000);
                }
            }
            get {
                return iconType;
            }
        }

        /// <summary>
        /// Switches to souvenir display: it sets and shows the image, shows the goods group and
        /// hides gold. This needs the souvenir image to be assigned.
        /// </summary>
        public Sprite SouvenirSprite {
            set {
                souvenirSprite = value;
                souvenir.sprite = souvenirSprite;
                souvenir.gameObject.SetActive(true);
                good.SetActive(true);
                if (gold != null) {
                    gold.SetActive(false);
                }
            }
            get {
                return souvenirSprite;
            }
        }

        /// <summary>
        /// Based on whether a sprite was given, not on IconType.
        /// </summary>
        public bool IsSouvenir {
            get {
                return souvenirSprite != null;
            }
        }

        public int SouvenirIndex { get; set; }

        /// <summary>
        /// Write-only. Truncates to two decimals and chooses days when TotalDays is at least 1. For
        /// example, 90 minutes gives 1.5 plus the hour suffix, 36 hours gives 1.5 plus the day
        /// suffix, and zero or negative gives an empty label. ShowOnlyIcon clears this label again.
        /// </summary>
        public System.TimeSpan Duration {
            set {
                this.durationHours = (int)(value.TotalHours * 100) / 100.0f;
                var durationHoursMode = durationHours > 0;
                if (durationHoursMode) {
                    var durationDaysMode = value.TotalDays >= 1;
                    if (durationDaysMode)
                    {
                        durationText.text = ((int)(value.TotalDays * 100) / 100.0f) + I2.Loc.ScriptLocalization.Get("day_short");
                    }
                    else
                    {
                        durationText.text = (durationHours + I2.Loc.ScriptLocalization.Get("hour_short"));
                    }
                } else {
                    durationText.text = string.Empty;
                }
            }
        }

        /// <summary>
        /// The container is shown only for amounts above 0 and the count label only above 1, so an
        /// amount of 1 shows a bare icon. Unlimited hearts never write the count text.
        /// </summary>
        public int Amount {
            set {
                amount = value;
                container.SetActive(amount > 0);
                amountObject.SetActive(amount > 1);
                if (iconType != IconType.UnlimitedHearts)
                {
                    amountText.text = amount.ToString();
                    if (gold != null)
                    {
                        amountTextGold.text = amount.ToString();
                    }
                }
            }
            get {
                return amount;
            }
        }

        /// <summary>
        /// The anchored position of this item, which GiftBox uses as the flight target; it expects
        /// this object's transform to be a RectTransform.
        /// </summary>
        public Vector3 TargetPos {
            get {
                return (transform as RectTransform).anchoredPosition;
            }
        }

        public void SetActive(bool value) {
            container.SetActive(value);
        }

        /// <summary>
        /// Hides both count labels and clears the duration text, so flying icons show only their
        /// sprite.
        /// </summary>
        public void ShowOnlyIcon() {
            amountObject.SetActive(false);
            if (gold != null) {
                amountTextGold.gameObject.SetActive(false);
            }

            durationText.text = string.Empty;
        }

        private void Awake() {
            Assert.IsTrue(amountText != null);
            Assert.IsTrue(amountObject != null);
        }
    }
}
