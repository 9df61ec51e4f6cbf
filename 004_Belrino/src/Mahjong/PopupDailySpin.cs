/*
 * Runs the daily wheel of eight rewards. UpdatePopup picks the winning product at random from the
 * configured list, calls Challenges.ClaimSpin, lays out the reward icons 45 degrees apart and
 * fixes the angle the wheel has to stop on. On enable, a CommandQueue raises wheelSpeed to
 * targetSpeed through wheelSpeedRef, and Update turns the wheel and spiral at that speed. The
 * first press of spin moves the state to SpinningOut. StopSpin then queues timed waits at full
 * speed so that the slowdown ends on the winning slot, and after closePuDelay it opens the
 * gift-effect popup with the winning product's goods.
 */
namespace Belrino.Mahjong
{
    using CommandLibrary;
    using System;
    using System.Collections.Generic;
    using Belrino.Extension;
    using TMPro;
    using UnityEngine;
    using UnityEngine.Assertions;
    using UnityEngine.UI;

    #region Types

    public class PopupDailySpin : PopupBase
    {
        #region Static Members

        /// <summary>
        /// OnSpin only acts in Spinning, so once the state has moved on, further presses are
        /// ignored.
        /// </summary>
        private enum SpinState
        {
            Spinning,
            SpinningOut,
            WaitForServer,
            Success,
            Error,
            Exception
        }

        #endregion Static Members

        #region Properties

        private static Challenges Challenges
        {
            get { return DataFramework.Instance.Challenges; }
        }

        #endregion Properties

        #region Variables

        [SerializeField] private IconProvider iconProvider;

        /// <summary>
        /// Seconds between the wheel stopping and the gift popup opening; Awake asserts it is
        /// positive.
        /// </summary>
        [SerializeField] private float closePuDelay;

        /// <summary>
        /// Local position of slot 0; every other slot is this point rotated about the holder.
        /// </summary>
        [SerializeField] private Vector3 firstSlotPos;

        [SerializeField] private Button spinButton;
        [SerializeField] private GameObject spinButtonActive;
        [SerializeField] private GameObject spinButtonInactive;

        /// <summary>
        /// Degrees per second; Update subtracts deltaTime times the current speed from the z angle,
        /// so the wheel turns clockwise.
        /// </summary>
        [SerializeField] private float targetSpeed = 360.0f;
        /// <summary>
        /// Seconds spent ramping up to targetSpeed and, on the next line, ramping back down to
        /// zero.
        /// </summary>
        [SerializeField] private float speedUpDuration = (2.0f / 3.0f);
        [SerializeField] private float slowDownDuration = (2.0f / 3.0f);

        [SerializeField] private Transform wheelTransform;
        [SerializeField] private GameObject goodPrefab;
        [SerializeField] private Transform rewardHolder;
        [SerializeField] private Transform spiralTransform;

        private DailySpinPUData dailySpinPUData;

        private SpinState state;

        /// <summary>
        /// Extra degrees, beyond whole turns, that the wheel travels at full speed so that it lands
        /// on the winning slot.
        /// </summary>
        private float targetAngle;

        private List<string> productIds;
        private string winningProductId;

        private float wheelSpeed;
        /// <summary>
        /// Seconds the wheel has been moving since ResetSpin; StopSpin uses it to align with the
        /// current rotation.
        /// </summary>
        private float spinDuration;

        private Ref<float> wheelSpeedRef;

        #endregion Variables

        #region Methods

        private void Awake()
        {
            Assert.IsTrue(this.spinButton != null, "spinbutton != null");
            Assert.IsTrue(this.wheelTransform != null, "wheelTransform != null");
            Assert.IsTrue(this.spiralTransform != null, "spiralTransform != null");
            Assert.IsTrue(this.goodPrefab != null, "goodPrefab != null");
            Assert.IsTrue(this.rewardHolder != null, "rewardHolder != null");
            Assert.IsTrue(this.closePuDelay > 0.0f, "closePuDelay > 0");

            // The getter and setter closures let Commands.ChangeTo tween the private wheelSpeed
            // field.
            this.wheelSpeedRef = new Ref<float>(() =>
                {
                    return this.wheelSpeed;
                },
                (value) =>
                {
                    this.wheelSpeed = value;
                });
        }

        protected override void UpdatePopup(PopupDataBase newData)
        {
            Assert.IsTrue(newData is DailySpinPUData, "data is DailySpinPUData");

            this.dailySpinPUData = (DailySpinPUData)newData;
            this.productIds = GameConfig.GameConfiguration.ui.dailySpin.availablePrices;

            // Random.Range with int bounds excludes the max, so passing Count lets every entry,
            // including the last, be chosen as the winner.
            this.winningProductId = this.productIds[UnityEngine.Random.Range(0, this.productIds.Count)];

            Challenges.ClaimSpin();

            this.OnClose = this.dailySpinPUData.onClose;

            Assert.IsFalse(string.IsNullOrEmpty(this.winningProductId), "string.IsNullOrEmpty(winningProductId)");
            Assert.IsTrue(this.productIds != null && this.productIds.Count == 8, "productIds != null && productIds.Count == 8");

            // The winning id may appear in several slots, so every matching index is collected and
            // one is picked at random, letting the wheel stop on any copy.
            List<int> winningIndices = new List<int>();

            for (int i = 0; i < this.productIds.Count; ++i)
            {
                if (this.productIds[i] == this.winningProductId)
                {
                    winningIndices.Add(i);
                }
            }

            Assert.IsTrue(winningIndices.Count > 0, "winningIndices.Count > 0");

            int targetIndex = winningIndices.Random();
            // Slot i sits at -i*45 degrees, and the wheel turns clockwise. For example, index 2
            // gives 270 degrees, while index 0 gives a full 360, which lands on the same position.
            this.targetAngle = 360 - (targetIndex * 45);

            this.UpdateRewards();
        }

        private void OnEnable()
        {
            this.spinButton.interactable = true;
            this.spinButtonActive.SetActive(true);
            this.spinButtonInactive.SetActive(false);

            this.state = SpinState.Spinning;
            this.ResetSpin();
            this.StartSpin();
        }

        private void UpdateRewards()
        {
            // Clears old items first so that applying data again does not duplicate the slots.
            this.rewardHolder.gameObject.ClearChildren();

            for (int i = 0; i < this.productIds.Count; ++i)
            {
                InterfaceReward reward = this.CreateRewardItem(this.productIds[i]);
                reward.transform.SetParent(this.rewardHolder, false);

                // For example, i = 3 places the item at -135 degrees.
                int currentAngle = -i * 45;

                reward.transform.localPosition = this.firstSlotPos;
                // Rotates the item itself so its icon faces outward. The next line then places it
                // by rotating firstSlotPos about the holder's local position by the same angle.
                reward.transform.Rotate(new Vector3(0.0f, 0.0f, currentAngle));
                reward.transform.localPosition = Extensions.RotateAroundPivot(this.firstSlotPos, this.rewardHolder.transform.localPosition, currentAngle);
            }
        }

        /// <summary>
        /// The reward shows only the first non-zero good, checked in a fixed order: gold, the four
        /// power-ups, the three boosts, then heart duration. Duration is reset to zero so that only
        /// unlimited hearts displays one, and a product with none of these goods is logged and
        /// returned with default icon settings.
        /// </summary>
        private InterfaceReward CreateRewardItem(string productId)
        {
            GameConfiguration.Product product = GameConfig.GameConfiguration.GetProductById(productId);
            InterfaceReward reward = GameObject.Instantiate(this.goodPrefab).GetComponent<InterfaceReward>();

            reward.Duration = new TimeSpan(0);
            if (product.goods.gold.count > 0)
            {
                reward.IconType = IconType.Gold;
                reward.Amount = product.goods.gold.count;
            }
            else if (product.goods.powerUpBomb.count > 0)
            {
                reward.Amount = product.goods.powerUpBomb.count;
                reward.IconType = IconType.PowerUpBomb;
            }
            else if (product.goods.powerUpHint.count > 0)
            {
                reward.Amount = product.goods.powerUpHint.count;
                reward.IconType = IconType.PowerUpHint;
            }
            else if (product.goods.powerUpTime.count > 0)
            {
                reward.Amount = product.goods.powerUpTime.count;
                reward.IconType = IconType.PowerUpTime;
            }
            else if (product.goods.powerUpShuffle.count > 0)
            {
                reward.Amount = product.goods.powerUpShuffle.count;
                reward.IconType = IconType.PowerUpShuffle;
            }
            else if (product.goods.boostBombs.count > 0)
            {
                reward.Amount = product.goods.boostBombs.count;
                reward.IconType = IconType.BoostBombs;
            }
            else if (product.goods.boostScore.count > 0)
            {
                reward.Amount = product.goods.boostScore.count;
                reward.IconType = IconType.BoostScore;
            }
            else if (product.goods.boostHighlight.count > 0)
            {
                reward.Amount = product.goods.boostHighlight.count;
                reward.IconType = IconType.BoostHighlight;
            }
            else if (product.goods.heart.duration.GetTimeSpan().TotalSeconds > 0.0f)
            {
                reward.Duration = product.goods.heart.duration.GetTimeSpan();
                reward.IconType = IconType.UnlimitedHearts;
            }
            else
            {
                Logger.Log(Logger.LogCode.InvalidSpinRewardProduct, "No UI handeling defined for spin reward product", "Product: " + product.id);
            }

            return reward;
        }

        /// <summary>
        /// Puts both transforms back to zero rotation and clears speed and elapsed time, so the
        /// angle arithmetic in StopSpin starts from a known position.
        /// </summary>
        private void ResetSpin()
        {
            this.wheelTransform.rotation = Quaternion.identity;
            this.spiralTransform.localRotation = Quaternion.identity;

            this.wheelSpeed = 0.0f;
            this.spinDuration = 0.0f;
        }

        /// <summary>
        /// Tweens wheelSpeed from zero to targetSpeed over speedUpDuration; Update does the actual
        /// turning.
        /// </summary>
        private void StartSpin()
        {
            CommandQueue queue = new CommandQueue();

            queue.Enqueue(
                Commands.ChangeTo(this.wheelSpeedRef, this.targetSpeed, this.speedUpDuration));

            this.StartCoroutine(queue.WaitTillFinished());
        }

        /// <summary>
        /// Every wait here runs at targetSpeed, so each one covers its seconds times targetSpeed in
        /// degrees, and the waits are sized so that all motion before the final slowdown adds up to
        /// whole turns plus targetAngle.
        /// </summary>
        private void StopSpin()
        {
            CommandQueue queue = new CommandQueue();

            queue.Enqueue(
                Commands.Do(() => { this.state = SpinState.WaitForServer; }));

            // If the press comes before the speed-up has finished, the queue first waits out the
            // rest of it.
            float minSpeedUpDuration = this.speedUpDuration - this.spinDuration;
            if (minSpeedUpDuration > 0.0f)
            {
                queue.Enqueue(
                    Commands.WaitForSeconds(minSpeedUpDuration));
            }

            // Despite its name, this holds degrees. It treats each ramp as covering half its
            // duration times targetSpeed, as a linear ramp would. With the defaults, (2/3 + 2/3) /
            // 2 * 360 = 240 degrees, so the wait below covers 120 degrees, or 1/3 second, to
            // complete the turn.
            float staticSpinDuration = (speedUpDuration + slowDownDuration) / 2.0f * this.targetSpeed;
            float targetLaunchAngle = 360.0f - (staticSpinDuration % 360.0f);
            float targetLaunchDuration = targetLaunchAngle / this.targetSpeed;

            if (targetLaunchDuration > 0.0f)
            {
                queue.Enqueue(
                    Commands.WaitForSeconds(targetLaunchDuration));
            }

            // The time already spun at full speed is rounded up to the next full turn. For
            // example, 2 seconds in total minus 2/3 gives 480 degrees, so another 240 degrees (2/3
            // second) is added. An exact 720 degrees adds a whole 360. A press during the speed-up
            // skips this step.
            float speedUpSpinDuration = this.spinDuration - this.speedUpDuration;
            if (speedUpSpinDuration > 0.0f)
            {
                float currentCarouselSpinDegrees = speedUpSpinDuration * this.targetSpeed;
                float addedSecondSpinAngle = 360.0f - (currentCarouselSpinDegrees % 360.0f);
                float addedSecondSpin = addedSecondSpinAngle / this.targetSpeed;

                if (addedSecondSpin > 0.0f)
                {
                    queue.Enqueue(
                        Commands.WaitForSeconds(addedSecondSpin));
                }
            }

            // Finally travels the slot offset; a targetAngle of 270 means a 0.75-second wait at
            // 360 degrees per second.
            float launchAngleDuration = this.targetAngle / this.targetSpeed;
            if (launchAngleDuration > 0.0f)
            {
                queue.Enqueue(
                    Commands.WaitForSeconds(launchAngleDuration));
            }

            queue.Enqueue(
                Commands.ChangeTo(this.wheelSpeedRef, 0.0f, this.slowDownDuration));

            queue.Enqueue(
                Commands.WaitForSeconds(this.closePuDelay));

            queue.Enqueue(
                Commands.Do(this.RedeemGift));

            this.StartCoroutine(queue.WaitTillFinished());
        }

        /// <summary>
        /// The wheel and spiral turn by the same amount each frame, and elapsed time only
        /// accumulates while the speed is above zero.
        /// </summary>
        private void Update()
        {
            if (this.wheelSpeed > 0.0f)
            {
                this.spinDuration += Time.deltaTime;

                Vector3 eulerAngles = this.wheelTransform.eulerAngles;
                eulerAngles.z -= Time.deltaTime * this.wheelSpeed;
                this.wheelTransform.eulerAngles = eulerAngles;

                eulerAngles = this.spiralTransform.localEulerAngles;
                eulerAngles.z -= Time.deltaTime * this.wheelSpeed;
                this.spiralTransform.localEulerAngles = eulerAngles;
            }
        }

        /// <summary>
        /// Leaving without spinning starts the back-to-map tutorial only when the spin tutorial has
        /// been played and the back-to-map one has not.
        /// </summary>
        public void CloseNoSpin()
        {
            if (!FTUEManager.Instance.HasPlayedFTUE<BackToMapFTUE>())
            {
                if (FTUEManager.Instance.HasPlayedFTUE<SpinFTUE>())
                {
                    FTUEManager.Instance.StartFTUE<BackToMapFTUE>(new BackToMapFTUEData() { mapButton = BottomUi.Instance.MapButton });
                }
            }

            this.ClosePU(false);
        }

        /// <summary>
        /// Currency animation is held while the gift popup is shown, opened with ClearStack, and
        /// released in its onClose, which also applies the same back-to-map tutorial check as
        /// CloseNoSpin.
        /// </summary>
        private void RedeemGift()
        {
            InterfaceCurrency.HoldAnimation = true;
            PopupManager.ShowPU(PopupType.GiftEffect, OpenFlags.ClearStack, new GiftEffectData
            {
                trackingType = GoodAquiredTracking.Spin,
                gift = new GiftData
                {
                    giftType = GiftType.DailySpin,
                    goods = GameConfig.GameConfiguration.GetProductById(this.winningProductId).goods,
                    productId = this.winningProductId,
                },
                onClose = () =>
                {
                    InterfaceCurrency.HoldAnimation = false;

                    if (!FTUEManager.Instance.HasPlayedFTUE<BackToMapFTUE>())
                    {
                        if (FTUEManager.Instance.HasPlayedFTUE<SpinFTUE>())
                        {
                            FTUEManager.Instance.StartFTUE<BackToMapFTUE>(new BackToMapFTUEData() { mapButton = BottomUi.Instance.MapButton });
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Only the first press counts: it leaves Spinning, disables the button, swaps its visuals
        /// and queues the stop.
        /// </summary>
        public void OnSpin()
        {
            switch (this.state)
            {
                case SpinState.Spinning:
                    this.state = SpinState.SpinningOut;

                    this.spinButton.interactable = false;
                    this.spinButtonActive.SetActive(false);
                    this.spinButtonInactive.SetActive(true);

                    this.StopSpin();
                    break;
            }
        }

        #endregion Methods
    }

    #endregion Types
}
