/*
 * Persists the player's gold, spin tokens, power-ups, boosts and hearts as child settings, along
 * with three countdown timers that stay correct across app pauses and restarts. Purchases and
 * gifts enter through UpdateVirtualGoods. A level run stakes a heart with HandleLevelStart, and
 * HandleLevelQuit or ApplyTempHeartLoss later settles it. The heart respawn timer runs whenever
 * hearts fall below MaxHearts. Each CheatProofTimeSetting stores the seconds left plus the UTC
 * moment they were recorded, and computes the live remainder on every read. Init must run before
 * any timer is read, and AddFocusEvent keeps the timers in step with focus changes.
 */
using System;
using Belrino.Mahjong;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    /// Contains client-side state for the user's hearts and other consumables
    public class UserConsumables : Setting
    {
        /// <summary>
        /// Each Setting pairs a key string with a default value; every count here starts at zero,
        /// while hearts starts at 5.
        /// </summary>
        private readonly Setting<int> gold = new Setting<int>("gold", 0);
        private readonly Setting<int> spinTokens = new Setting<int>("spinTokens", 0);
        private readonly Setting<int> powerUpBomb = new Setting<int>("powerUpBomb", 0);
        private readonly Setting<int> powerUpHint = new Setting<int>("powerUpHint", 0);
        private readonly Setting<int> powerUpTime = new Setting<int>("powerUpTime", 0);
        private readonly Setting<int> powerUpShuffle = new Setting<int>("powerUpShuffle", 0);
        private readonly Setting<int> boostBomb = new Setting<int>("boostBomb", 0);
        private readonly Setting<int> boostScore = new Setting<int>("boostScore", 0);
        private readonly Setting<int> boostHighlight = new Setting<int>("boosthighlight", 0);

        private readonly Setting<int> hearts = new Setting<int>("hearts", 5);

        private readonly Setting<bool> hasFirstAdditionalHeart = new Setting<bool>("hasFirstAdditionalHeart", false);

        /// <summary>
        /// Marks a heart that a started level has staked but not yet taken. HandleLevelStart sets
        /// it, and HandleLevelQuit or ApplyTempHeartLoss clears it.
        /// </summary>
        private readonly Setting<bool> tempHeartToRemove = new Setting<bool>("tempHeartLoss", false);

        private CheatProofTimeSetting unlimitedHeartsTimer = new CheatProofTimeSetting("unlimitedHeartsTimer", 0f);
        /// <summary>
        /// Only heartTimer is built with allowNegativeTime, so its stored value can keep an overdue
        /// amount instead of being clamped to zero.
        /// </summary>
        private CheatProofTimeSetting heartTimer = new CheatProofTimeSetting("heartTimer", 0f, true);
        private CheatProofTimeSetting freeHeartCooldownTimer = new CheatProofTimeSetting("freeHeartCooldownTimer", 0f);

        public event ChangedEventHandler HasFirstAdditionalHeartChanged
        {
            add { hasFirstAdditionalHeart.Changed += value; }
            remove { hasFirstAdditionalHeart.Changed -= value; }
        }

        public UserConsumables()
        {
            Name = "consumables";

            AddSetting(gold);
            AddSetting(spinTokens);
            AddSetting(powerUpBomb);
            AddSetting(powerUpHint);
            AddSetting(powerUpTime);
            AddSetting(powerUpShuffle);
            AddSetting(boostBomb);
            AddSetting(boostScore);
            AddSetting(boostHighlight);

            AddSetting(hearts);

            AddSetting(hasFirstAdditionalHeart);

            AddSetting(tempHeartToRemove);

            AddSetting(unlimitedHeartsTimer);
            AddSetting(heartTimer);
            AddSetting(freeHeartCooldownTimer);
        }

        /// <summary>
        /// Until this runs, each timer's lastUpdated holds the default DateTime, so SecondsLeft
        /// would subtract an enormous elapsed span. Each timer deducts the seconds since the last
        /// session stopped and is stamped with the current time.
        /// </summary>
        public void Init()
        {
            unlimitedHeartsTimer.Init(GameConfig);
            heartTimer.Init(GameConfig);
            freeHeartCooldownTimer.Init(GameConfig);
        }

        /// <summary>
        /// Keeps the timers' stored values current when focus is lost, so a restart replays the
        /// time away from that moment.
        /// </summary>
        public void AddFocusEvent()
        {
            // Every call adds one more subscription per timer, so calling this twice would apply
            // each focus change twice.
            unlimitedHeartsTimer.AddFocusEvent(GameConfig);
            heartTimer.AddFocusEvent(GameConfig);
            freeHeartCooldownTimer.AddFocusEvent(GameConfig);
        }

        /// Number of hearts: [0, MaxHearts], Use AddHeartGift or other methods to change value
        public int Hearts
        {
            get { return hearts.Value; }
            set
            {
                // Only the upper bound is enforced here; a negative value trips the assertion but
                // is stored as given.
                Debug.Assert(value >= 0, "Hearts must be >=0");
                value = Math.Min(value, MaxHearts);

                bool hadMaxHearts = HasMaxHearts();
                bool heartGetsLower = value < hearts.Value;

                hearts.Value = value;

                // With MaxHearts 5, going from 5 to 4 starts a respawn countdown. Going from 4 to
                // 3 leaves the running countdown alone. A raise or an equal value goes through
                // UpdateHeartTimer, which adds another respawn period if still below max and
                // resets the timer if max is reached.
                if (heartGetsLower)
                {
                    if (hadMaxHearts)
                    {
                        UpdateHeartTimer();
                    }
                }
                else
                {
                    UpdateHeartTimer();
                }
            }
        }

        public bool HasFirstAdditionalHeart
        {
            get => hasFirstAdditionalHeart.Value;
            set => hasFirstAdditionalHeart.Value = value;
        }

        public int MaxHearts
        {
            get
            {
                // The configured maximum, plus one slot once the first additional heart is owned;
                // a maxCount of 5 gives 6.
                var result = GameConfig.Goods.heart.maxCount;
                if (HasFirstAdditionalHeart)
                    result++;
                return result;
            }
        }

        private bool TempHeartToRemove
        {
            get { return tempHeartToRemove.Value; }
            set
            {
                // The assertion requires every write to flip the flag, so a level cannot stake a
                // second heart while one is still pending.
                Assert.IsTrue(tempHeartToRemove.Value != value, "tempHeartToRemove.Value != value");
                tempHeartToRemove.Value = value;
            }
        }

        public int Gold
        {
            get { return gold.Value; }
            set { gold.Value = value; }
        }

        public int SpinTokens
        {
            get { return spinTokens.Value; }
            set { spinTokens.Value = value; }
        }

        public void ReducePowerUpAmount(SpecialType type, int value)
        {
            Setting<int> setting = GetPowerUpSetting(type);
            // Removal floors at zero; 2 owned minus 5 gives 0, not -3.
            setting.Value = Math.Max(setting.Value - value, 0);
        }

        public void AddPowerUpAmount(SpecialType type, int value, bool force = false)
        {
            Setting<int> setting = GetPowerUpSetting(type);
            int cap = DataFramework.Instance.GameConfig.GetAmountCapForPowerUp(type);
            // The cap is checked against the current amount before adding, so one grant can
            // overshoot it. With cap 3 and 2 owned, adding 5 gives 7. A cap of 0 means no limit,
            // and force skips the check.
            if (force || setting.Value < cap || cap == 0)
                setting.Value += value;
        }

        public void AddBoostAmount(BoostTypes type, int value, bool force = false)
        {
            Setting<int> setting = GetBoostSetting(type);
            int cap = DataFramework.Instance.GameConfig.GetAmountCapForBoost(type);
            if (force || setting.Value < cap || cap == 0)
                setting.Value += value;
        }

        public void ReduceBoostAmount(BoostTypes type, int value)
        {
            Setting<int> setting = GetBoostSetting(type);
            setting.Value = Math.Max(setting.Value - value, 0);
        }

        public int GetBoostAmount(BoostTypes type)
        {
            Setting<int> setting = GetBoostSetting(type);
            return setting.Value;
        }

        public int GetPowerUpAmount(SpecialType type)
        {
            Setting<int> setting = GetPowerUpSetting(type);
            return setting.Value;
        }

        private Setting<int> GetPowerUpSetting(SpecialType type)
        {
            switch (type)
            {
                case SpecialType.Bomb:
                    return powerUpBomb;
                case SpecialType.Hint:
                    return powerUpHint;
                case SpecialType.Time:
                    return powerUpTime;
                case SpecialType.Shuffle:
                    return powerUpShuffle;
                // An unmapped type fails the assertion and yields null.
                default:
                    Assert.IsTrue(false, "PowerUpType type unknown: " + type);
                    return null;
            }
        }

        private Setting<int> GetBoostSetting(BoostTypes type)
        {
            switch (type)
            {
                case BoostTypes.HighlightPlayableTiles:
                    return boostHighlight;
                case BoostTypes.TwoAdditionalBombs:
                    return boostBomb;
                case BoostTypes.ScoreMultiplier:
                    return boostScore;
                default:
                    Assert.IsTrue(false, "Boost type unknown: " + type);
                    return null;
            }

        }

        /// <summary>
        /// SecondsLeft can go below zero as time passes even though the stored value cannot, so any
        /// non-positive result counts as inactive.
        /// </summary>
        public bool UnlimitedHeartsActive => UnlimitedHeartsSecondsLeft > 0f;
        public float UnlimitedHeartsSecondsLeft => unlimitedHeartsTimer.SecondsLeft;

        public event ChangedEventHandler GoldChanged
        {
            add { gold.Changed += value; }
            remove { gold.Changed -= value; }
        }

        public event ChangedEventHandler SpinTokensChanged
        {
            add { spinTokens.Changed += value; }
            remove { spinTokens.Changed -= value; }
        }

        public event ChangedEventHandler BoostBombChanged
        {
            add { boostBomb.Changed += value; }
            remove { boostBomb.Changed -= value; }
        }

        public event ChangedEventHandler BoostScoreChanged
        {
            add { boostScore.Changed += value; }
            remove { boostScore.Changed -= value; }
        }

        public event ChangedEventHandler BoostHighlightChanged
        {
            add { boostHighlight.Changed += value; }
            remove { boostHighlight.Changed -= value; }
        }

        public event ChangedEventHandler PowerUpChanged
        {
            add
            {
                powerUpBomb.Changed += value;
                powerUpHint.Changed += value;
                powerUpTime.Changed += value;
                powerUpShuffle.Changed += value;
            }
            remove
            {
                powerUpBomb.Changed -= value;
                powerUpHint.Changed -= value;
                powerUpTime.Changed -= value;
                powerUpShuffle.Changed -= value;
            }
        }

        public void AddUnlimitedHeartSeconds(float seconds)
        {
            // An expired timer reads negative. Without the reset, a timer that ran out 100 s ago
            // would turn an added 3600 s into only 3500 s.
            if (unlimitedHeartsTimer.SecondsLeft < 0f)
            {
                unlimitedHeartsTimer.Reset();
            }

            unlimitedHeartsTimer.AddRuntime(seconds);
        }

        public void SetFreeHeartCooldownSeconds(float seconds)
        {
            // Resetting first makes the cooldown exactly the given seconds from now, replacing
            // whatever was left.
            freeHeartCooldownTimer.Reset();
            freeHeartCooldownTimer.AddRuntime(seconds);
        }

        public void UpdateVirtualGoods(GameConfiguration.Product.Goods goods, bool forceConsumables = false)
        {
            // A null bundle changes nothing.
            if (goods == null)
                return;
            AddBoostAmount(BoostTypes.TwoAdditionalBombs, goods.boostBombs.count, forceConsumables);
            AddBoostAmount(BoostTypes.ScoreMultiplier, goods.boostScore.count, forceConsumables);
            AddBoostAmount(BoostTypes.HighlightPlayableTiles, goods.boostHighlight.count, forceConsumables);

            Gold += goods.gold.count;
            SpinTokens += goods.spinToken.count;
            // This is set before hearts are granted, so MaxHearts already includes a newly bought
            // slot when the gift below fills to it. The flag is never cleared here.
            HasFirstAdditionalHeart = HasFirstAdditionalHeart || (goods.maxHeart.count == 1);

            // A bundle with an unlimited-hearts duration or a max-heart item fills hearts
            // completely instead of adding its heart count.
            bool enableUnlimitedHearts = (goods.heart.duration.GetTimeSpan().TotalSeconds > 0 || (goods.maxHeart.count > 0));
            if (Application.isPlaying)
                AddHeartGift(enableUnlimitedHearts ? MaxHearts : goods.heart.count);
            else
                AddHeartGift(enableUnlimitedHearts ? 5 : goods.heart.count);
            // Runs for every bundle; a zero duration adds nothing but still restarts an expired
            // timer from zero.
            AddUnlimitedHeartSeconds((float) goods.heart.duration.GetTimeSpan().TotalSeconds);

            AddPowerUpAmount(SpecialType.Bomb, goods.powerUpBomb.count, forceConsumables);
            AddPowerUpAmount(SpecialType.Hint, goods.powerUpHint.count, forceConsumables);
            AddPowerUpAmount(SpecialType.Time, goods.powerUpTime.count, forceConsumables);
            AddPowerUpAmount(SpecialType.Shuffle, goods.powerUpShuffle.count, forceConsumables);
        }

        public void HandleLevelQuit(LeaveLevelType leaveType)
        {
            if (TempHeartToRemove)
            {
                // Only an explicit quit costs the staked heart, through the Hearts setter with its
                // timer handling. Any other leave type just releases the stake.
                if (leaveType == LeaveLevelType.Quit)
                {
                    Hearts -= 1;
                }
                TempHeartToRemove = false;
            }
        }

        public void ApplyTempHeartLoss()
        {
            if (TempHeartToRemove)
            {
                // Writes the stored count directly, skipping the setter's clamp and timer logic,
                // so the countdown is handled just below.
                hearts.Value -= 1;
                TempHeartToRemove = false;
                // heartTimer may read negative once overdue. With -30 s left and a 600 s respawn,
                // the new countdown is 570 s.
                if (NextHeartInSeconds <= 0f)
                {
                    heartTimer.AddRuntime((float)GameConfig.Goods.heart.respawnDuration.GetTimeSpan().TotalSeconds);
                }
            }
        }

        public void HandleLevelStart(bool unlimitedHearts)
        {
            if (unlimitedHearts)
                return;

            // At full hearts this resets the respawn timer, so the countdown after a later loss
            // starts cleanly.
            if (HasMaxHearts())
                UpdateHeartTimer();

            TempHeartToRemove = true;
        }

        public void AddHeartGift(int amount = 1)
        {
            // Writes the stored value directly, so gifts never start or reset the heart timer, and
            // the sum is capped at the maximum.
            if (Application.isPlaying)
                hearts.Value = Math.Min(hearts.Value + amount, MaxHearts);
            else
                hearts.Value = Math.Min(hearts.Value + amount, 5);
        }

        public event ChangedEventHandler HeartsChanged
        {
            add { hearts.Changed += value; }
            remove { hearts.Changed -= value; }
        }

        public float NextHeartInSeconds => heartTimer.SecondsLeft;
        public float FreeHeartCooldownLeft => freeHeartCooldownTimer.SecondsLeft;

        public DateTime CalcMaxHeartDate()
        {
            DateTime now = DateTime.UtcNow;
            // The next heart arrives after NextHeartInSeconds, and each remaining missing heart
            // takes one more respawn period. With MaxHearts 5, Hearts 2, 120 s left and a 1800 s
            // respawn, the result is 120 + 1800 × 2 = 3720 s from now.
            return now.AddSeconds(NextHeartInSeconds +
                          GameConfig.Goods.heart.respawnDuration.GetTimeSpan().TotalSeconds * (MaxHearts - Hearts - 1));
        }

        private static DateTime ConvertSettingToTime(Setting<string> timeSetting)
        {
            bool parseSuccess = DateTime.TryParseExact(timeSetting.Value, DataFramework.DateTimeFormat,
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.AdjustToUniversal,
                out DateTime result);
            Assert.IsTrue(parseSuccess, "parseSuccess");

            // A value that cannot be parsed is replaced by the current UTC time and written back,
            // so later reads parse successfully.
            if (!parseSuccess)
            {
                result = DateTime.UtcNow;
                timeSetting.Value = result.ToUniversalTime().ToString(DataFramework.DateTimeFormat);
            }

            return result;
        }

        public bool HasMaxHearts()
        {
            // Equality is the test, so any state above the maximum is reported only by the
            // assertion.
            Assert.IsTrue(Hearts <= MaxHearts, "Hearts <= MaxHearts");
            return Hearts == MaxHearts;
        }

        public void RefillHearts()
        {
            Hearts = MaxHearts;
        }

        private void UpdateHeartTimer()
        {
            // Below max, one more respawn period is added to whatever is left; at max, the
            // countdown is cleared.
            if (!HasMaxHearts())
                heartTimer.AddRuntime((float)GameConfig.Goods.heart.respawnDuration.GetTimeSpan().TotalSeconds);
            else
                heartTimer.Reset();
        }
    }
}

namespace Belrino
{
    /// The stored setting for this timer does NOT contain the number of seconds
    /// left on this timer. Instead, it contains the number of seconds that this timer
    /// was remaining the last time the value of this setting was updated.
    /// When this setting is accessed, it checks the current time and subtracts the
    /// number of seconds that has elapsed and returns that number instead.
    /// By using this approach, the user cannot "cheat" the timer by altering their
    /// PC timezone or changing the app's internal clock (or if they do, it only affects
    /// their own game).
    /// This setting is allowed to become negative only when allowNegativeTime is set.
    public class CheatProofTimeSetting : Setting<float>
    {
        /// <summary>
        /// The moment Value was last written; every read of SecondsLeft measures elapsed time from
        /// here.
        /// </summary>
        private DateTime lastUpdated;
        private bool allowNegativeTime;

        public CheatProofTimeSetting(string name, float defaultValue, bool allowNegativeTime = false)
            : base(name, defaultValue)
        {
            this.allowNegativeTime = allowNegativeTime;
        }

        public override void Reset()
        {
            UpdateSecondsLeft(0f);
            base.Reset();
        }

        /// <summary>
        /// Value stored 200 s ago as 600 gives 400. The result turns negative once the stored time
        /// has elapsed, whatever allowNegativeTime is.
        /// </summary>
        public float SecondsLeft => Value - (float) DateTime.UtcNow.Subtract(lastUpdated).TotalSeconds;

        public void AddRuntime(float seconds)
        {
            // Builds on the live remainder rather than the stored value, then stamps the current
            // time, so the time already elapsed is not counted twice.
            UpdateSecondsLeft(SecondsLeft + seconds);
        }

        private void UpdateSecondsLeft(float seconds)
        {
            lastUpdated = DateTime.UtcNow;

            // Without the flag, the stored value is floored at zero.
            if (allowNegativeTime)
            {
                Value = seconds;
            }
            else
            {
                Value = Mathf.Max(0f, seconds);
                // Dividing by 24, 60 and 60 turns seconds into days, so anything over 30 days
                // (2,592,000 s) is logged but kept.
                if (Value / 24f / 60f / 60f > 30f)
                {
                    Logger.Log(Logger.LogCode.TimeSettingDiscrepancy, "Too much time", (Value / 24f / 60f / 60f) + "days");
                }
            }
        }

        public void OnApplicationFocus(object sender, FocusEventArgs e)
        {
            // On regaining focus, the stored value is reduced by the seconds since the session
            // stopped rather than by wall-clock time since lastUpdated.
            if (e.focus)
            {
                UpdateSecondsLeft(Value - (float)DataFramework.Instance.UserData.Settings.SecondsSinceSessionStop);
            }
            else
            {
                // On losing focus, the current remainder is stored with a fresh timestamp, so the
                // deduction on return starts from this moment.
                UpdateSecondsLeft(SecondsLeft);
            }
        }

        public void AddFocusEvent(GameConfigBehaviour config)
        {
            config.FocusChanged += OnApplicationFocus;
        }

        public void Init(GameConfigBehaviour config)
        {
            // Applies the same deduction as regaining focus, using the seconds since the previous
            // session stopped.
            UpdateSecondsLeft(Value - (float)DataFramework.Instance.UserData.Settings.SecondsSinceSessionStop);
        }
    }
}
