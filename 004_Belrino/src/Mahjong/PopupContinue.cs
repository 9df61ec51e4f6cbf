/*
 * Offers to continue a lost level by spending one power-up of the type given in ContinuePUData,
 * with an optional countdown that declines on its own when it runs out. UpdatePopup picks the
 * matching power-up widget, the prompt text and the level-specific look. OnEnable then starts the
 * countdown, runs the first-time tutorial if it has not been played for that power-up, and sends
 * the shown event. A press consumes an owned power-up, or buys one through the virtual goods
 * handler and opens the shop when the player cannot pay, then reports acceptance to the game
 * controller and closes. Declining, by button or timeout, reports the decline instead. OnEnable
 * reads the data and the power-up that UpdatePopup sets, so the popup data must be applied before
 * the object is enabled.
 */
namespace Belrino.Mahjong
{
    using Belrino.Extension;
    using Belrino.Mahjong.AnalyticsDataDispatching;
    using TMPro;
    using UnityEngine;
    using UnityEngine.Assertions;
    using UnityEngine.UI;

    public class PopupContinue : PopupBase
    {
        #region Variables

        [SerializeField] private TMP_Text timeText;
        [SerializeField] private TMP_Text continueText;
        [SerializeField] private GameObject continueButton;

        [SerializeField] private PowerUpBase timePowerUp;
        [SerializeField] private PowerUpBase bombPowerUp;
        [SerializeField] private PowerUpBase shufflePowerUp;

        [SerializeField] private GameObject freeObject;
        [SerializeField] private Animator timerAnimator;

        [SerializeField] private RectTransform bgTrans;
        [SerializeField] private RectTransform frameTrans;
        [SerializeField] private Image[] regularImages;
        /// <summary>
        /// Filled once from the sprites that regularImages start with, so a normal level can
        /// restore them after hard or butterfly sprites replaced them. hardSprites and
        /// butterSprites are read at the same indices and must be at least as long as
        /// regularImages.
        /// </summary>
        private Sprite[] regularSprites;
        [SerializeField] private Sprite[] hardSprites;
        [SerializeField] private Sprite[] butterSprites;

        [SerializeField] private TMP_Text headerText;
        [SerializeField] private Material normalFont;
        [SerializeField] private Material hardFont;
        [SerializeField] private Material butterFont;
        [SerializeField] private GameObject butterGo;
        [SerializeField] private TMP_Text butterAmountText;
        /// <summary>
        /// Heights for the sizeDelta y of bgTrans and frameTrans; the butter values make room for
        /// the butterfly row shown on butterfly levels.
        /// </summary>
        [SerializeField] private float bgHeightNormal;
        [SerializeField] private float bgHeightButter;
        [SerializeField] private float frameHeightNormal;
        [SerializeField] private float frameHeightButter;

        private ContinuePUData data;
        private AnalyticsContinueData analyticsData;
        private PowerUpBase currentPowerUp;
        /// <summary>
        /// Gates the countdown in Update; cleared by the tutorial, by declining and by OnDisable.
        /// </summary>
        private bool running;
        private bool isFtue;
        private float remainingTime;

        /// <summary>
        /// Set only after a successful purchase, so that OnDisable adds exactly one to BoughtCount;
        /// reset each time new data is applied.
        /// </summary>
        private bool increaseUseCountOnClose = false;

        /// <summary>
        /// Turned on in OnEnable and off by TryConsumePowerUp just before it reduces the amount, so
        /// the change event raised by that reduction does not rewrite the widget amounts while the
        /// popup closes.
        /// </summary>
        private bool allowPowerUpUpdate;

        #endregion Variables

        #region Properties

        private static VirtualGoodsHandler VGHandler
        {
            get { return DataFramework.Instance.VirtualGoodsHandler; }
        }

        #endregion Properties

        #region Methods

        private void Start()
        {
            // Subscribed for the object's whole lifetime rather than per enable; the matching
            // unsubscribe is in OnDestroy.
            UserData.Consumables.PowerUpChanged += this.OnPowerUpAmountChanged;
        }

        private void OnPowerUpAmountChanged(Setting setting)
        {
            if (this.allowPowerUpUpdate == false)
            {
                return;
            }

            // The event's Setting is not inspected, so all three widgets are refreshed from the
            // stored amounts, not just the shown one.
            this.shufflePowerUp.Amount = UserData.Consumables.GetPowerUpAmount(SpecialType.Shuffle);
            this.bombPowerUp.Amount = UserData.Consumables.GetPowerUpAmount(SpecialType.Bomb);
            this.timePowerUp.Amount = UserData.Consumables.GetPowerUpAmount(SpecialType.Time);
        }

        private void OnDestroy()
        {
            // Only unsubscribes while DataFramework still exists.
            if (!DataFramework.IsNull)
            {
                UserData.Consumables.PowerUpChanged -= this.OnPowerUpAmountChanged;
            }
        }

        protected override void UpdatePopup(PopupDataBase newData)
        {
            Assert.IsTrue(newData is ContinuePUData, "newData is ContinuePUData");

            this.data = (ContinuePUData)newData;

            // All three widgets are hidden first so that only the one matching specialType ends up
            // visible.
            this.shufflePowerUp.gameObject.SetActive(false);
            this.bombPowerUp.gameObject.SetActive(false);
            this.timePowerUp.gameObject.SetActive(false);

            // A type other than these three leaves currentPowerUp and continueText as they were
            // from the previous call.
            switch (this.data.specialType)
            {
                case SpecialType.Shuffle:
                    this.currentPowerUp = this.shufflePowerUp;
                    this.continueText.text = I2.Loc.ScriptLocalization.Get("ftue_continue_shuffle");
                    break;
                case SpecialType.Bomb:
                    this.currentPowerUp = this.bombPowerUp;
                    this.continueText.text = I2.Loc.ScriptLocalization.Get("ftue_continue_bomb");
                    break;
                case SpecialType.Time:
                    this.currentPowerUp = this.timePowerUp;
                    this.continueText.text = I2.Loc.ScriptLocalization.Get("ftue_continue_time");
                    break;
            }

            this.increaseUseCountOnClose = false;

            this.currentPowerUp.UpdatePrice();
            this.currentPowerUp.gameObject.SetActive(true);

            HandleSpecialLevelInformation();
        }

        private void HandleSpecialLevelInformation()
        {
            // The original sprites are captured on the first call only; later calls must not
            // overwrite them with the hard or butterfly sprites that are assigned below.
            if(regularSprites.IsNullOrEmpty())
            {
                regularSprites = new Sprite[regularImages.Length];
                for (int i = 0; i < regularImages.Length; i++)
                {
                    regularSprites[i] = regularImages[i].sprite;
                }
            }

            if (this.data.isButterflyLevel)
            {
                butterGo.SetActive(true);

                bgTrans.sizeDelta = new Vector2(bgTrans.sizeDelta.x, bgHeightButter);
                frameTrans.sizeDelta = new Vector2(frameTrans.sizeDelta.x, frameHeightButter);

                // The butterfly count fills the first placeholder of the localized text.
                butterAmountText.text = string.Format(I2.Loc.ScriptLocalization.Get("pu_continue_butterEscape"), this.data.butterflies);
                headerText.fontSharedMaterial = butterFont;

                for (int i = 0; i < regularImages.Length; i++)
                {
                    regularImages[i].sprite = butterSprites[i];
                }
            }
            else
            {
                bgTrans.sizeDelta = new Vector2(bgTrans.sizeDelta.x, bgHeightNormal);
                frameTrans.sizeDelta = new Vector2(frameTrans.sizeDelta.x, frameHeightNormal);

                butterGo.SetActive(false);

                // Hard styling is only considered on non-butterfly levels, so butterfly styling
                // takes precedence when both flags are set.
                headerText.fontSharedMaterial = data.isHard ? hardFont : normalFont;
                for (int i = 0; i < regularImages.Length; i++)
                {
                    regularImages[i].sprite = data.isHard ? hardSprites[i] : regularSprites[i];
                }
            }
        }

        public void OpenShop()
        {
            PopupManager.ShowPU(PopupType.Shop, OpenFlags.KeepLevelUI, new ShopPopupData());
        }

        /// <summary>
        /// Zeroing remainingTime makes Update's check fail, which stops the countdown; the animator
        /// is frozen by setting its speed to zero. running itself is left unchanged.
        /// </summary>
        private void StopTimer()
        {
            this.remainingTime = 0.0f;
            this.timeText.text = string.Empty;
            this.timerAnimator.speed = 0.0f;
        }

        private void ShowErrorPU(ErrorType errorType)
        {
            this.StopTimer();
            PopupManager.ShowErrorPU(errorType);
        }

        /// <summary>
        /// The decline event is sent first, then the popup closes, and only then is the game
        /// controller told.
        /// </summary>
        public void CloseNoContinue()
        {
            Analytics.FireContinueDeclined(this.analyticsData, AnalyticsFireMode.Instant);

            this.running = false;

            PopupManager.ClosePU(false);
            this.data.gameController.OnContinueDeclined();
        }

        #region Unity Methods

        private void Awake()
        {
            Assert.IsTrue(this.timeText != null, "timeText != null");
            Assert.IsTrue(this.shufflePowerUp != null, "shufflePowerUp != null");
            Assert.IsTrue(this.bombPowerUp != null, "bombPowerUp != null");
            Assert.IsTrue(this.timePowerUp != null, "timePowerUp != null");
            Assert.IsTrue(this.freeObject != null, "freeObject != null");
        }

        private void OnEnable()
        {
            // Re-enabled on every open because TryConsumePowerUp turns it off during the previous
            // use.
            this.allowPowerUpUpdate = true;

            this.analyticsData = new AnalyticsContinueData();

            this.shufflePowerUp.InitContinueMode();
            this.bombPowerUp.InitContinueMode();
            this.timePowerUp.InitContinueMode();

            this.timerAnimator.speed = 1.0f;

            // A configured duration of, for example, 10 seconds starts a 10-second countdown. Zero
            // or less shows no number and leaves running false, so the popup waits for a button
            // press.
            if (GameConfig.UI.continuePopup.continueShowDuration.GetTimeSpan().TotalSeconds > 0.0f)
            {
                this.remainingTime = (float)GameConfig.UI.continuePopup.continueShowDuration.GetTimeSpan().TotalSeconds;
                this.running = true;
            }
            else
            {
                this.remainingTime = 0.0f;
                this.timeText.text = string.Empty;
            }

            // Must run before the analytics fields below, because it sets isFtue, which Costs and
            // FTUEMode read.
            this.StartFTUE();

            this.analyticsData.ContinueType = this.data.specialType.ToString();
            this.analyticsData.ContinuesUsed = this.data.continueCount;
            this.analyticsData.PowerUpAmount = this.currentPowerUp.Amount;
            // The cost is zero when the player owns at least one power-up or is in the tutorial.
            // Otherwise it is the product's gold price; for example, an amount of 0 with a price
            // of 100 records 100.
            this.analyticsData.Costs = this.currentPowerUp.Amount > 0 || this.isFtue
                                           ? 0
                                           : this.currentPowerUp.GetProduct().price.gold;

            this.analyticsData.TilesLeft = this.data.tilesLeft;
            this.analyticsData.FTUEMode = isFtue;

            this.freeObject.SetActive(isFtue);

            Analytics.FireContinueShown(this.analyticsData, AnalyticsFireMode.Instant);
        }

        /// <summary>
        /// In the tutorial the countdown is stopped for good, and the widget switches to its
        /// tutorial mode with the amount hidden.
        /// </summary>
        private void TriggerFTUEMode()
        {
            this.isFtue = true;
            this.running = false;
            this.StopTimer();
            this.currentPowerUp.EnableFTUEMode();
            this.currentPowerUp.HideAmount();
        }

        private void StartFTUE()
        {
            // Whether the tutorial has been played is tracked per power-up type, so each type gets
            // its own first-time tutorial, pointed at the continue button.
            if (!DataFramework.Instance.UserData.Progress.GetContinueFTUEPlayedSetting(this.currentPowerUp.Type))
            {
                this.TriggerFTUEMode();
                FTUEManager.Instance.StartFTUE<ContinueFTUE>(
                    new ContinueFTUEData
                        {
                            continueButton = this.continueButton.GetComponentInChildren<Button>(),
                            type = this.currentPowerUp.Type
                        });
            }
        }

        protected override void OnDisable()
        {
            // The bought count is only incremented if a purchase succeeded while this popup was
            // open; the flags are then cleared for the next opening.
            if (increaseUseCountOnClose)
            {
                this.currentPowerUp.BoughtCount++;
            }

            this.isFtue = false;
            this.running = false;

            base.OnDisable();
        }

        private void BuyAndUsePowerUp()
        {
            // Any result other than Successful or InsufficentQuantity is passed on to
            // ProcessResult, which does nothing with it.
            VirtualGoodsHandler.ConsumeVirtualGoodResponseType result = VGHandler.BuyProduct(this.currentPowerUp.GetProduct(), GoodAquiredTracking.Silent, false);
            this.ProcessResult(result);
        }

        private void ProcessResult(VirtualGoodsHandler.ConsumeVirtualGoodResponseType result)
        {
            switch (result)
            {
                case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.Successful:
                    // Flags the purchase for OnDisable, then goes through TriggerPowerUp to
                    // consume the unit just bought.
                    increaseUseCountOnClose = true;
                    this.TriggerPowerUp();
                    break;
                case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.InsufficentQuantity:
                    // When the player cannot pay, the shop is opened over the level UI and this
                    // popup stays open.
                    this.OpenShop();
                    break;
            }
        }

        /// <summary>
        /// Consumption is checked against the stored amount. On success, it sends both analytics
        /// events, applies the power-up, counts the continue, tells the game controller and closes.
        /// Otherwise it falls through to a purchase.
        /// </summary>
        private void TriggerPowerUp()
        {
            if(TryConsumePowerUp())
            {
                Analytics.FireContinueUsed(analyticsData, AnalyticsFireMode.Instant);
                Analytics.FirePowerUpUsed(new AnalyticsPowerUpData() { PowerUpType = currentPowerUp.Type.ToString(), UsedAsContinue = true }, AnalyticsFireMode.Instant);
                currentPowerUp.UsePowerUp();
                currentPowerUp.ContinueUseCount++;
                data.gameController.OnContinueAccepted(currentPowerUp.Type);
                this.ClosePU(false);
            }
            else
            {
                BuyAndUsePowerUp();
            }
        }

        public void OnPowerUpButtonPressed()
        {
            // In the tutorial the continue is granted without consuming or buying anything.
            if (this.isFtue)
            {
                this.data.gameController.OnContinueAccepted(this.currentPowerUp.Type);
                this.currentPowerUp.ContinueUseCount++;
                Analytics.FireContinueUsed(analyticsData, AnalyticsFireMode.Instant);
                this.ClosePU(false);
            }
            else
            {
                // Stops the countdown first so a timeout cannot decline while a purchase or the
                // shop is in progress.
                this.StopTimer();
                
                // A widget flagged Depleted goes straight to buying; otherwise TriggerPowerUp
                // rechecks the real stored amount.
                if(this.currentPowerUp.State.HasFlag(PowerUpState.Depleted))
                {
                    this.BuyAndUsePowerUp();
                }
                else
                {
                    this.TriggerPowerUp();
                }
            }
        }

        /// <summary>
        /// Reads the amount from UserData rather than from the widget and removes one unit only
        /// when at least one is owned, returning whether it did.
        /// </summary>
        private bool TryConsumePowerUp()
        {
            bool success = false;
            
            int currentAmount = UserData.Consumables.GetPowerUpAmount(currentPowerUp.Type);

            if (currentAmount > 0)
            {
                success = true;
                allowPowerUpUpdate = false;
                UserData.Consumables.ReducePowerUpAmount(currentPowerUp.Type, 1);
            }

            return success;
        }

        /// <summary>
        /// For example, a remaining time of 3.2 seconds displays "4". The frame that reaches zero
        /// or below declines once; after that the remainingTime check fails, so it does not decline
        /// again.
        /// </summary>
        private void Update()
        {
            if (this.running && this.remainingTime > 0.0f)
            {
                this.remainingTime -= Time.deltaTime;
                this.timeText.text = Mathf.Ceil(this.remainingTime).ToString();

                if (this.remainingTime <= 0.0f)
                {
                    this.CloseNoContinue();
                }
            }
        }

        #endregion Unity Methods

        /// <summary>
        /// Looks up a configured product by id and asserts both that it exists and that it contains
        /// at least one shuffle power-up.
        /// </summary>
        private static GameConfiguration.Product GetProduct(string productId)
        {
            GameConfiguration.Product product = PopupBase.GameConfig.GameConfiguration.GetProductById(productId);
            
            Assert.IsTrue(product != null, "product != null");
            Assert.IsTrue(product.goods.powerUpShuffle.count > 0, "product.goods.powerupShuffle.count > 0");

            return product;
        }

        #endregion Methods
    }
}
