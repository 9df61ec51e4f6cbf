/*
 * Stores the player's preferences, tutorial flags, countdown timers and event bookkeeping as typed
 * Setting fields, each exposed through a property that reads or writes its Value. The constructor
 * registers the fields with the base Setting through AddSetting. Init and AddFocusEvent both need
 * GameConfig: the first initialises the cheat-proof timers, and the second ties focus changes to
 * some timers and to OnApplicationFocus. Losing focus stamps a wall-clock time that
 * SecondsSinceSessionStop measures against. When that gap exceeds the dog challenge timeout, the
 * session's win count goes into a fixed-size ring of past sessions. ConvertOldFTUESettings moves
 * legacy per-tutorial flags into UserProgress when its played list is still empty.
 */
using System;

namespace Belrino.Mahjong
{  
    /// <summary>
    /// Carries the new focus state to FocusChanged handlers; OnApplicationFocus treats false as
    /// focus lost and true as focus regained.
    /// </summary>
    public class FocusEventArgs : System.EventArgs
    {
        public bool focus;
    }

    public class UserSettings : Setting
    {
        /// <summary>
        /// Lets SecondsSinceSessionStop log a negative gap at most once per focus period;
        /// OnApplicationFocus clears it when focus returns.
        /// </summary>
        protected bool didLogTimeErrorThisSession = false;

        //sessions
        readonly SettingsList<SessionSetting> sessions = new SettingsList<SessionSetting>("sessions");
        /// <summary>
        /// Next slot in sessions that UpdateWonGamesPerSession overwrites; it always advances
        /// modulo sessions.Count.
        /// </summary>
        readonly Setting<int> sessionPos = new Setting<int>("sessionPos", 0);
        /// <summary>
        /// Wins since the current session was last closed out by OnApplicationFocus, which writes
        /// it into the ring and sets it back to 0.
        /// </summary>
        readonly Setting<int> wonGamesThisSession = new Setting<int>("wonGamesThisSession", 0);

        public UserSettings() : base()
        {
            Name = "setting";

            // Each Setting field declared below is handed to AddSetting here; a new field needs
            // its own call to be grouped with the rest.
            AddSetting(sessions);
            AddSetting(sessionPos);
            AddSetting(wonGamesThisSession);

            AddSetting(shuffleContinueFTUEPlayed);
            AddSetting(bombContinueFTUEPlayed);
            AddSetting(timeContinueFTUEPlayed);

            AddSetting(findFTUEPlayed);
            AddSetting(spinFTUEPlayed);
            AddSetting(challengesFTUEPlayed);
            AddSetting(tournametFTUEPlayed);
            AddSetting(tilesetsFTUEPlayed);
            AddSetting(slotsFTUEPlayed);
            AddSetting(spinUnlockable);

            AddSetting(landmarkFTUEPlayed);
            AddSetting(powerUpBombFTUEPlayed);
            AddSetting(powerUpHintFTUEPlayed);
            AddSetting(powerUpShuffleFTUEPlayed);
            AddSetting(closedBarrierFTUEPlayed);
            AddSetting(dogFTUEPlayed);
            AddSetting(trunkFTUEPlayed);
            AddSetting(oNEnvelopeFTUEPlayed);
            AddSetting(oSEnvelopeFTUEPlayed);

            AddSetting(butterflyEventTimer);
            AddSetting(butterflyCachedLevelIndex);
            AddSetting(butterflyCachedWorldIndex);
            AddSetting(butterflyCachedButterflyCount);
            AddSetting(lastSeenButterflyEventId);

            AddSetting(highlightBoostFTUEPlayed);
            AddSetting(bombBoostFTUEPlayed);
            AddSetting(scoreBoostFTUEPlayed);
            AddSetting(powerUpTimeFTUEPlayed);

            AddSetting(powerUpBombFTUENeverShown);
            AddSetting(powerUpHintFTUENeverShown);
            AddSetting(powerUpShuffleFTUENeverShown);

            AddSetting(soundEnabled);
            AddSetting(musicEnabled);
            AddSetting(notificationsEnabled);
            AddSetting(pushPermissionLevelReached);

            AddSetting(progressSyncDate);
            AddSetting(activeExperimentId);
            AddSetting(activeExperimentVariantIndex);
            AddSetting(isPayer);

            AddSetting(googlePlayLoginTried);
            AddSetting(autoLoginTried);
            AddSetting(thirdPartyLoggedIn);

            AddSetting(focusLostTime);
            AddSetting(focusLostTicks);

            AddSetting(spinStarsCollected);
            AddSetting(lastTournementStartedSeen);
            AddSetting(lastTournementEndedSeen);
            AddSetting(currentLeague);
            AddSetting(currentTournament);
            AddSetting(lastTournamentParticipated);
            AddSetting(lastLeagueStartedSeen);

            AddSetting(selectedTileSetId);

            AddSetting(hasFreshProfile);
            AddSetting(profileName);
            AddSetting(profilePictureSpriteId);
            AddSetting(profileBorderSpriteId);

            AddSetting(dogChallengeLevelIndex);
            AddSetting(dogChallengeWorldIndex);

            AddSetting(comebackStreakStartDay);
            AddSetting(deCheatProofTimeSettings);
            AddSetting(combebackStreakDaysClaimed);

            AddSetting(challengeTimer);
            AddSetting(freeGoldAdTimer);
            AddSetting(comebackStreakTimer);
            AddSetting(dailySpinCooldownSecs);
        }

        /// <summary>
        /// The timers are only constructed by their field initialisers; this passes GameConfig to
        /// the five of them before their remaining time is used.
        /// </summary>
        public void Init()
        {
            challengeTimer.Init(GameConfig);
            freeGoldAdTimer.Init(GameConfig);
            butterflyEventTimer.Init(GameConfig);
            comebackStreakTimer.Init(GameConfig);
            dailySpinCooldownSecs.Init(GameConfig);
            
        }

        /// <summary>
        /// Subscribes four timers through their own AddFocusEvent and then OnApplicationFocus;
        /// because += appends a handler, calling this twice makes OnApplicationFocus run twice for
        /// each focus change.
        /// </summary>
        public void AddFocusEvent()
        {
            challengeTimer.AddFocusEvent(GameConfig);
            freeGoldAdTimer.AddFocusEvent(GameConfig);
            butterflyEventTimer.AddFocusEvent(GameConfig);
            comebackStreakTimer.AddFocusEvent(GameConfig);
            GameConfig.FocusChanged += OnApplicationFocus;
        }        

        //daily challenge

        CheatProofTimeSetting challengeTimer = new CheatProofTimeSetting("challengeTimer", (float)0f, false);

        /// <summary>
        /// Remaining seconds of challengeTimer; SetDailyChallengeSeconds restarts it.
        /// </summary>
        public float DailyChallengeSecondsLeft
        {
            get
            {
                return challengeTimer.SecondsLeft;
            }
        }

        CheatProofTimeSetting comebackStreakTimer = new CheatProofTimeSetting("comebackStreakTimer", (float)0f, true);

        /// <summary>
        /// Reads the timer's remaining seconds.
        /// </summary>
        public float ComebackStreakSecondsRemaining
        {
            get
            {
                return comebackStreakTimer.SecondsLeft;
            }

            // Assigning calls Reset and then AddRuntime with the new value;
            // SetFreeGoldTimeoutSeconds, SetDailyChallengeSeconds and the spin and butterfly
            // setters follow the same two calls in the same order.
            set
            {
                comebackStreakTimer.Reset();
                comebackStreakTimer.AddRuntime(value);
            }
        }

        /// <summary>
        /// Starts at -2 until a start day is written, unlike the 0 default of the claimed-days
        /// counter below it.
        /// </summary>
        readonly Setting<int> comebackStreakStartDay = new Setting<int>("comebackStreakStartDay", -2);
        readonly Setting<int> combebackStreakDaysClaimed = new Setting<int>("combebackStreakDaysClaimed", 0);

        public int CombebackStreakDaysClaimed
        {
            get
            {
                return combebackStreakDaysClaimed.Value;
            }
            set
            {
                combebackStreakDaysClaimed.Value = value;
            }
        }
        
        public int CombebackStreakStartDay
        {
            get
            {
                return comebackStreakStartDay.Value;
            }
            set
            {
                comebackStreakStartDay.Value = value;
            }
        }

        readonly Setting<bool> deCheatProofTimeSettings = new Setting<bool>("deCheatProofTimeSettings", false);
        /// <summary>
        /// Defaults to false; SecondsSinceSessionStop reads it in its tick comparison.
        /// </summary>
        public bool DeCheatProofTimeSettings
        {
            get
            {
                return deCheatProofTimeSettings.Value;
            }
            set
            {
                deCheatProofTimeSettings.Value = value;
            }
        }

        //free gold

        CheatProofTimeSetting freeGoldAdTimer = new CheatProofTimeSetting("freeGoldAdTimer", (float)0f, false);

        public float FreeGoldTimeoutSecondsLeft
        {
            get
            {
                return freeGoldAdTimer.SecondsLeft;
            }
        }

        /// <summary>
        /// Restarts the free gold countdown with Reset followed by AddRuntime(seconds).
        /// </summary>
        public void SetFreeGoldTimeoutSeconds(float seconds)
        {
            freeGoldAdTimer.Reset();
            freeGoldAdTimer.AddRuntime(seconds);
        }

        //sessions
        
        public SettingsList<SessionSetting> Sessions
        {
            get
            {
                return sessions;
            }
        }

        /// <summary>
        /// Sums the stored win counts of every session slot and divides with integer division, so
        /// slots holding 3, 4 and 4 give 11 / 3 = 3, with the remainder dropped.
        /// </summary>
        public int AverageGamesWonPerSession()
        {
            int result = 0;

            foreach (SessionSetting session in sessions)
            {
                result += session.Value;
            }

            return result / sessions.Count;
        }

        public int WonGamesThisSession
        {
            get
            {
                return wonGamesThisSession.Value;
            }
            set
            {
                wonGamesThisSession.Value = value;
            }
        }

        /// <summary>
        /// Ring write: with 5 slots and sessionPos at 4, the value lands in slot 4 and sessionPos
        /// wraps to 0, so the oldest slot is overwritten next.
        /// </summary>
        void UpdateWonGamesPerSession(int value)
        {
            sessions[sessionPos.Value].Value = value;
            sessionPos.Value = (sessionPos.Value + 1) % sessions.Count;
        }

        //general

        readonly Setting<DateTime> focusLostTime = new Setting<System.DateTime>("focusLostTime", System.DateTime.MinValue);
        /// <summary>
        /// The default comes from TimeHelper.GetCurrentSystemTicks at the moment this object is
        /// constructed, not when focus is first lost.
        /// </summary>
        readonly Setting<long> focusLostTicks = new Setting<long>("focusLostTicks", TimeHelper.GetCurrentSystemTicks());

        /// <summary>
        /// Runs on each FocusChanged. Losing focus stamps both the UTC time and the system ticks.
        /// Regaining focus allows SecondsSinceSessionStop to log a negative gap again.
        /// </summary>
        private void OnApplicationFocus(object sender, FocusEventArgs e)
        {
            if (!e.focus)
            {
                focusLostTime.Value = System.DateTime.UtcNow;
                focusLostTicks.Value = TimeHelper.GetCurrentSystemTicks();
            }
            else
            {
                didLogTimeErrorThisSession = false;
            }

            // Checked on both focus edges, but right after a loss the gap is about zero, so the
            // session closes when focus returns after more than the dog challenge timeOut.
            // Example: timeout 600 s, away 900 s, 5 wins, so 5 is written to the ring and the
            // count goes back to 0.
            if (WonGamesThisSession > 0)
            {
                if (SecondsSinceSessionStop > GameConfig.GameConfiguration.ui.dogChallenge.timeOut.GetTimeSpan().TotalSeconds)
                {
                    UpdateWonGamesPerSession(WonGamesThisSession);
                    WonGamesThisSession = 0;
                }
            }
        }
        
        /// <summary>
        /// Returns false and changes nothing when PlayedFTUEs already holds entries. Otherwise it
        /// appends a type name for each legacy flag that is set, plus names inferred from progress,
        /// writes the list back, copies the three continue flags and returns true.
        /// </summary>
        public bool ConvertOldFTUESettings(UserProgress progress)
        {
            var ftues = progress.PlayedFTUEs;

            if (ftues.Count > 0)
                return false;

            //old enums on setting levels
            if (bombBoostFTUEPlayed.Value)
                ftues.Add(typeof(BombBoostFTUE).Name);

            if (challengesFTUEPlayed.Value)
                ftues.Add(typeof(ChallengesFTUE).Name);

            if (closedBarrierFTUEPlayed.Value)
                ftues.Add(typeof(ClosedBarrierReachedFTUE).Name);

            if (dogFTUEPlayed.Value)
                ftues.Add(typeof(DogFTUE).Name);

            if (findFTUEPlayed.Value)
                ftues.Add(typeof(FindFTUE).Name);

            if (highlightBoostFTUEPlayed.Value)
                ftues.Add(typeof(HighlightBoostFTUE).Name);

            if (landmarkFTUEPlayed.Value)
                ftues.Add(typeof(LandMarkFixedFTUE).Name);

            if (oNEnvelopeFTUEPlayed.Value)
                ftues.Add(typeof(OpaqueNormalEnvelopeFTUE).Name);

            if (oSEnvelopeFTUEPlayed.Value)
                ftues.Add(typeof(OpaqueSuperEnvelopeFTUE).Name);          

            // The three separate power-up flags collapse into one PowerUpsFTUE entry when any of
            // them is set.
            if (powerUpBombFTUEPlayed.Value || powerUpShuffleFTUEPlayed.Value || powerUpHintFTUEPlayed.Value)
                ftues.Add(typeof(PowerUpsFTUE).Name);

            if (powerUpTimeFTUEPlayed.Value)
                ftues.Add(typeof(PowerUpTimeFTUE).Name);

            if (scoreBoostFTUEPlayed.Value)
                ftues.Add(typeof(ScoreBoostFTUE).Name);

            if (slotsFTUEPlayed.Value)
                ftues.Add(typeof(SlotMachineFTUE).Name);

            if (spinFTUEPlayed.Value)
                ftues.Add(typeof(SpinFTUE).Name);

            if (tilesetsFTUEPlayed.Value)
                ftues.Add(typeof(TilesetsFTUE).Name);

            if (tournametFTUEPlayed.Value)
                ftues.Add(typeof(TournamentFTUE).Name);

            if (trunkFTUEPlayed.Value)
                ftues.Add(typeof(TrunkFTUE).Name);

            // Any MaxLevel above 0 adds both opening tutorials.
            if (progress.MaxLevel > 0)
            {
                ftues.Add(typeof(StartGameFTUE).Name);
                ftues.Add(typeof(FirstLvlFTUE).Name);
            }

            //if you got past this level, you HAD to have seen it, so its a nice conservative estimate
            if (FTUEManager.Instance.IsOverFTUELevel<HighlightBoostFTUE>())
                ftues.Add(typeof(HighlightBoostFTUE).Name);

            // These checks ask FTUEManager whether the player is past each tutorial's level and
            // add that tutorial from progress alone, with no legacy flag involved.
            if (FTUEManager.Instance.IsOverFTUELevel<TeddyFTUE>())
                ftues.Add(typeof(TeddyFTUE).Name);

            if (FTUEManager.Instance.IsOverFTUELevel<IntermatchablesFTUE>())
                ftues.Add(typeof(IntermatchablesFTUE).Name);

            if (FTUEManager.Instance.IsOverFTUELevel<SpecialTilesFTUE>())
                ftues.Add(typeof(SpecialTilesFTUE).Name);

            if (FTUEManager.Instance.IsOverFTUELevel<StoneFTUE>())
                ftues.Add(typeof(StoneFTUE).Name);

            if (FTUEManager.Instance.IsOverFTUELevel<GoldFTUE>())
                ftues.Add(typeof(GoldFTUE).Name);

            if (FTUEManager.Instance.IsOverFTUELevel<SuperStoneFTUE>())
                ftues.Add(typeof(SuperStoneFTUE).Name);

            if (FTUEManager.Instance.IsOverFTUELevel<BlockFTUE>())
                ftues.Add(typeof(BlockFTUE).Name);

            // Assigns the same list object back through the property setter once every addition is
            // done.
            progress.PlayedFTUEs = ftues;

            //old continue-settings ftues
            if (bombContinueFTUEPlayed.Value)
                progress.SetContinueFTUEPlayedSetting(SpecialType.Bomb, true);

            // Continue tutorials are kept per SpecialType through SetContinueFTUEPlayedSetting
            // rather than in PlayedFTUEs, and only true is written here, so an unset legacy flag
            // leaves that entry in progress as it was.
            if (shuffleContinueFTUEPlayed.Value)
                progress.SetContinueFTUEPlayedSetting(SpecialType.Shuffle, true);

            if (timeContinueFTUEPlayed.Value)
                progress.SetContinueFTUEPlayedSetting(SpecialType.Time, true);

            return true;
        }

        /// <summary>
        /// Restarts the daily challenge countdown: Reset, then AddRuntime(seconds).
        /// </summary>
        public void SetDailyChallengeSeconds(float seconds)
        {
            challengeTimer.Reset();
            challengeTimer.AddRuntime(seconds);
        }

        /// <summary>
        /// Wall-clock seconds since focusLostTime, or 0 while it still holds DateTime.MinValue, its
        /// default before any focus loss. Example: focus lost at 12:00:00 UTC and read at 12:10:00
        /// UTC gives 600.
        /// </summary>
        public double SecondsSinceSessionStop
        {
            get
            {
                long currentTicks = TimeHelper.GetCurrentSystemTicks();

                double secondsInThisSession = 0;

                double regularTimeDifference = ((focusLostTime.Value == System.DateTime.MinValue) ? 0.0D : (System.DateTime.UtcNow - focusLostTime.Value).TotalSeconds);

                if (focusLostTicks.Value < currentTicks && !DeCheatProofTimeSettings)
                {
                    secondsInThisSession = regularTimeDifference;
                }
                else
                {
                    secondsInThisSession = regularTimeDifference;
                }

                // A negative gap means the stored time is later than now. The first one in a focus
                // period is logged with the saved and current ticks and dates, returned as 0, and
                // both stored values are re-stamped to now, so later reads count from this moment.
                if (didLogTimeErrorThisSession == false && secondsInThisSession < 0.0D)
                {
                    didLogTimeErrorThisSession = true;

                    Logger.Log(
                        Logger.LogCode.TimeSettingDiscrepancy, "Negative time difference", 
                        "SavedTicks:" + focusLostTicks.Value + " Current:" + currentTicks + " SavedDate:" + focusLostTime +"Current: " + System.DateTime.UtcNow);

                    secondsInThisSession = 0;

                    focusLostTicks.Value = currentTicks;
                    focusLostTime.Value = System.DateTime.UtcNow;
                }

                return secondsInThisSession;
            }
        }

        /// <summary>
        /// Restarts the gap that SecondsSinceSessionStop measures by stamping focusLostTime with
        /// now; focusLostTicks is left as it was.
        /// </summary>
        public void ResetSession()
        {
            focusLostTime.Value = System.DateTime.UtcNow;
        }

        //spin-to-win

        readonly Setting<int> spinStarsCollected = new Setting<int>("spinStarsCollected", 0);

        public int SpinStarsCollected
        {
            get
            {
                return spinStarsCollected.Value;
            }
            set
            {
                spinStarsCollected.Value = value;
            }
        }

        //tournament

        readonly Setting<int> lastTournementStartedSeen = new Setting<int>("lastTournementStartedSeen", -1);
        /// <summary>
        /// The tournament markers default to -1 and currentLeague to 0.
        /// </summary>
        readonly Setting<int> lastTournementEndedSeen = new Setting<int>("lastTournementEndedSeen", -1);

        readonly Setting<int> currentLeague = new Setting<int>("currentLeague", 0);
        /// <summary>
        /// Stored under the key "lastParticipatedLeague" although the field and the
        /// LastLeagueStartedSeen property carry another name; anything that looks the value up by
        /// key must use that string.
        /// </summary>
        readonly Setting<int> lastLeagueStartedSeen = new Setting<int>("lastParticipatedLeague", -1);

        readonly Setting<int> currentTournament = new Setting<int>("currentTournament", -1);
        readonly Setting<int> lastTournamentParticipated = new Setting<int>("lastTournamentParticipated", -1);

        public int LastTournementEndedSeenFor
        {
            get
            {
                return lastTournementEndedSeen.Value;
            }
            set
            {
                lastTournementEndedSeen.Value = value;
            }
        }

        public int CurrentLeague
        {
            get
            {
                return currentLeague.Value;
            }
            set
            {
                currentLeague.Value = value;
            }
        }

        public int CurrentTournament
        {
            get
            {
                return currentTournament.Value;
            }
            set
            {
                currentTournament.Value = value;
            }
        }

        public int LastTournamentParticipated
        {
            get
            {
                return lastTournamentParticipated.Value;
            }
            set
            {
                lastTournamentParticipated.Value = value;
            }
        }

        public int LastLeagueStartedSeen
        {
            get
            {
                return lastLeagueStartedSeen.Value;
            }
            set
            {
                lastLeagueStartedSeen.Value = value;
            }
        }

        public int LastTournementStartedSeen
        {
            get
            {
                return lastTournementStartedSeen.Value;
            }
            set
            {
                lastTournementStartedSeen.Value = value;
            }
        }

        //spin unlockable

        readonly Setting<bool> spinUnlockable = new Setting<bool>("spinUnlockable", false);

        /// <summary>
        /// Defaults to false and is a plain flag with no timer behind it.
        /// </summary>
        public bool SpinUnlockable
        {
            get
            {
                return spinUnlockable.Value;
            }
            set
            {
                spinUnlockable.Value = value;
            }
        }

        //spin reset timer

        CheatProofTimeSetting dailySpinCooldownSecs = new CheatProofTimeSetting("dailySpinCooldownSecs", (float)0f, false);

        /// <summary>
        /// Reading gives the cooldown's remaining seconds; assigning restarts it through Reset and
        /// AddRuntime.
        /// </summary>
        public float DailySpinCooldownSecs
        {
            get
            {
                return dailySpinCooldownSecs.SecondsLeft;
            }
            set
            {
                dailySpinCooldownSecs.Reset();
                dailySpinCooldownSecs.AddRuntime(value);
            }
        }

        //butterfly

        readonly CheatProofTimeSetting butterflyEventTimer = new CheatProofTimeSetting("butterflyEventTimer", (float) 0f, false);

        /// <summary>
        /// Same pattern as the other timers: the getter returns SecondsLeft and the setter calls
        /// Reset, then AddRuntime.
        /// </summary>
        public float ButterflyEventSecondsLeft
        {
            get
            {
                return butterflyEventTimer.SecondsLeft;
            }
            set
            {
                butterflyEventTimer.Reset();
                butterflyEventTimer.AddRuntime(value);
            }
        }

        /// <summary>
        /// The three butterfly cache values start at -1, and ResetButterflyLevel writes -1 back to
        /// each.
        /// </summary>
        readonly Setting<int> butterflyCachedLevelIndex = new Setting<int>("butterflyCachedLevelIndex", -1);
        readonly Setting<int> butterflyCachedWorldIndex = new Setting<int>("butterflyCachedWorldIndex", -1);

        public int ButterflyCachedLevelIndex
        {
            get
            {
                return butterflyCachedLevelIndex.Value;
            }
            set
            {
                butterflyCachedLevelIndex.Value = value;
            }
        }

        public int ButterflyCachedWorldIndex
        {
            get
            {
                return butterflyCachedWorldIndex.Value;
            }
            set
            {
                butterflyCachedWorldIndex.Value = value;
            }
        }

        Setting<int> butterflyCachedButterflyCount = new Setting<int>("butterflyCachedButterflyCount", -1);

        public int ButterflyCachedButterflyCount
        {
            get
            {
                return butterflyCachedButterflyCount.Value;
            }
            set
            {
                butterflyCachedButterflyCount.Value = value;
            }
        }

        /// <summary>
        /// Sound, notifications and music default to true; SoundEnabledChanged and the matching
        /// events below expose their Changed handlers.
        /// </summary>
        readonly Setting<bool> soundEnabled = new Setting<bool>("soundEnabled", true);

        public bool SoundEnabled
        {
            get
            {
                return soundEnabled.Value;
            }
            set
            {
                soundEnabled.Value = value;
            }
        }

        /// <summary>
        /// Starts at -1 until an event id is written.
        /// </summary>
        Setting<int> lastSeenButterflyEventId = new Setting<int>("lastSeenButterflyEventId", -1);

        public int LastSeenButterflyEventId
        {
            get
            {
                return lastSeenButterflyEventId.Value;
            }
            set
            {
                lastSeenButterflyEventId.Value = value;
            }
        }

        readonly Setting<bool> notificationsEnabled = new Setting<bool>("notificationsEnabled", true);

        public bool NotificationsEnabled
        {
            get
            {
                return notificationsEnabled.Value;
            }
            set
            {
                notificationsEnabled.Value = value;
            }
        }

        readonly Setting<bool> musicEnabled = new Setting<bool>("musicEnabled", true);

        public bool MusicEnabled
        {
            get
            {
                return musicEnabled.Value;
            }
            set
            {
                musicEnabled.Value = value;
            }
        }

        /// <summary>
        /// Defaults to false.
        /// </summary>
        readonly Setting<bool> pushPermissionLevelReached = new Setting<bool>("pushPermissionLevelReached", false);

        public bool PushPermissionLevelReached
        {
            get
            {
                return pushPermissionLevelReached.Value;
            }
            set
            {
                pushPermissionLevelReached.Value = value;
            }
        }

        //progress sync

        readonly Setting<string> progressSyncDate = new Setting<string>("progressSyncDate", string.Empty);

        public string ProgressSyncDate
        {
            get
            {
                return progressSyncDate.Value;
            }
            set
            {
                progressSyncDate.Value = value;
            }
        }

        //misc

        readonly Setting<string> activeExperimentId = new Setting<string>("activeExperimentId", string.Empty);
        /// <summary>
        /// Neither the experiment id nor its variant index has a property in this class; both are
        /// registered in the constructor.
        /// </summary>
        readonly Setting<int> activeExperimentVariantIndex = new Setting<int>("activeExperimentVariantIndex", -1);
        readonly Setting<bool> isPayer = new Setting<bool>("isPayer", false);

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool IsPayer
        {
            get
            {
                return isPayer.Value;
            }
            set
            {
                isPayer.Value = value;
            }
        }
        
        //player data

        readonly Setting<bool> googlePlayLoginTried = new Setting<bool>("googlePlayLoginTried", false);
        readonly Setting<bool> autoLoginTried = new Setting<bool>("autoLoginTried", false);
        readonly Setting<bool> thirdPartyLoggedIn = new Setting<bool>("thirdPartyLoggedIn", false);

        /// <summary>
        /// The three login flags default to false and are plain reads and writes of their settings.
        /// </summary>
        public bool GooglePlayLoginTried
        {
            get
            {
                return googlePlayLoginTried.Value;
            }
            set
            {
                googlePlayLoginTried.Value = value;
            }
        }

        public bool AutoLoginTried
        {
            get
            {
                return autoLoginTried.Value;
            }
            set
            {
                autoLoginTried.Value = value;
            }
        }

        public bool ThirdPartyLoggedIn
        {
            get
            {
                return thirdPartyLoggedIn.Value;
            }
            set
            {
                thirdPartyLoggedIn.Value = value;
            }
        }

        //world

        readonly Setting<int> selectedTileSetId = new Setting<int>("selectedTileSetId", 0);

        /// <summary>
        /// Defaults to 0; listeners can follow changes through SelectedTileSetIdChanged.
        /// </summary>
        public int SelectedTileSetId
        {
            get
            {
                return selectedTileSetId.Value;
            }
            set
            {
                selectedTileSetId.Value = value;
            }
        }

        /// <summary>
        /// Forwards handlers straight to selectedTileSetId.Changed, so subscribers hear only
        /// changes of that one setting, and removal has to pass the same delegate that was added.
        /// </summary>
        public event Setting.ChangedEventHandler SelectedTileSetIdChanged
        {
            add
            {
                selectedTileSetId.Changed += value;
            }
            remove 
            {
                selectedTileSetId.Changed -= value;
            }
        }

        /// <summary>
        /// Like SelectedTileSetIdChanged, these three events attach to the Changed event of a
        /// single setting each.
        /// </summary>
        public event Setting.ChangedEventHandler SoundEnabledChanged
        {
            add
            {
                soundEnabled.Changed += value;
            }
            remove
            {
                soundEnabled.Changed -= value;
            }
        }

        public event Setting.ChangedEventHandler NotificationsEnabledChanged
        {
            add
            {
                notificationsEnabled.Changed += value;
            }
            remove
            {
                notificationsEnabled.Changed -= value;
            }
        }

        public event Setting.ChangedEventHandler MusicEnabledChanged
        {
            add
            {
                musicEnabled.Changed += value;
            }
            remove
            {
                musicEnabled.Changed -= value;
            }
        }

        /// <summary>
        /// Starts true, and profileName starts as "Guest".
        /// </summary>
        readonly Setting<bool> hasFreshProfile = new Setting<bool>("hasFreshProfile", true);

        public bool HasFreshProfile
        {
            get
            {
                return hasFreshProfile.Value;
            }
            set
            {
                hasFreshProfile.Value = value;
            }
        }

        readonly Setting<string> profileName = new Setting<string>("profileName", "Guest");

        public string ProfileName
        {
            get
            {
                return profileName.Value;
            }
            set
            {
                profileName.Value = value;
            }
        }

        /// <summary>
        /// Puts all three butterfly cache values back to their -1 defaults through the public
        /// properties.
        /// </summary>
        public void ResetButterflyLevel()
        {
            ButterflyCachedLevelIndex = -1;
            ButterflyCachedWorldIndex = -1;
            ButterflyCachedButterflyCount = -1;
        }

        readonly Setting<bool> landmarkFTUEPlayed = new Setting<bool>("landmarkFTUEPlayed", false);
        readonly Setting<bool> shuffleContinueFTUEPlayed = new Setting<bool>("shuffleContinueFTUEPlayed", false);
        readonly Setting<bool> bombContinueFTUEPlayed = new Setting<bool>("bombContinueFTUEPlayed", false);
        readonly Setting<bool> timeContinueFTUEPlayed = new Setting<bool>("timeContinueFTUEPlayed", false);
        readonly Setting<bool> spinFTUEPlayed = new Setting<bool>("spinFTUEPlayed", false);
        readonly Setting<bool> challengesFTUEPlayed = new Setting<bool>("challengesFTUEPlayed", false);
        readonly Setting<bool> slotsFTUEPlayed = new Setting<bool>("slotsFTUEPlayed", false);
        readonly Setting<bool> tournametFTUEPlayed = new Setting<bool>("tournametFTUEPlayed", false);
        readonly Setting<bool> dogFTUEPlayed = new Setting<bool>("dogFTUEPlayed", false);
        readonly Setting<bool> trunkFTUEPlayed = new Setting<bool>("trunkFTUEPlayed", false);
        readonly Setting<bool> oNEnvelopeFTUEPlayed = new Setting<bool>("oNEnvelopeFTUEPlayed", false);
        readonly Setting<bool> oSEnvelopeFTUEPlayed = new Setting<bool>("oSEnvelopeFTUEPlayed", false);
        readonly Setting<bool> tilesetsFTUEPlayed = new Setting<bool>("tilesetsFTUEPlayed", false);
        readonly Setting<bool> powerUpBombFTUEPlayed = new Setting<bool>("powerUpBombFTUEPlayed", false);
        readonly Setting<bool> powerUpHintFTUEPlayed = new Setting<bool>("powerUpHintFTUEPlayed", false);
        readonly Setting<bool> powerUpShuffleFTUEPlayed = new Setting<bool>("powerUpShuffleFTUEPlayed", false);
        readonly Setting<bool> powerUpTimeFTUEPlayed = new Setting<bool>("powerUpTimeFTUEPlayed", false);
        readonly Setting<bool> bombBoostFTUEPlayed = new Setting<bool>("bombBoostFTUEPlayed", false);
        readonly Setting<bool> scoreBoostFTUEPlayed = new Setting<bool>("scoreBoostFTUEPlayed", false);
        readonly Setting<bool> highlightBoostFTUEPlayed = new Setting<bool>("highlightBoostFTUEPlayed", false);
        readonly Setting<bool> closedBarrierFTUEPlayed = new Setting<bool>("closedBarrierFTUEPlayed", false);
        readonly Setting<bool> findFTUEPlayed = new Setting<bool>("findFTUEPlayed", false);

        /// <summary>
        /// These flags start true, unlike the Played flags above, which start false.
        /// </summary>
        readonly Setting<bool> powerUpBombFTUENeverShown = new Setting<bool>("powerUpBombFTUENeverShown", true);
        readonly Setting<bool> powerUpHintFTUENeverShown = new Setting<bool>("powerUpHintFTUENeverShown", true);
        readonly Setting<bool> powerUpShuffleFTUENeverShown = new Setting<bool>("powerUpShuffleFTUENeverShown", true);
        
        //dog challenge

        readonly Setting<int> dogChallengeWorldIndex = new Setting<int>("dogChallengeWorldIndex", 0);
        private readonly Setting<int> dogChallengeLevelIndex = new Setting<int>("dogChallengeLevelIndex", 0);

        /// <summary>
        /// Combines two separately stored ints: the getter builds a new WorldLevelIndex on every
        /// read, and the setter writes the world index first, then the level index.
        /// </summary>
        public WorldLevelIndex DogChallengeLevel
        {
            get
            {
                return new WorldLevelIndex(dogChallengeWorldIndex.Value, dogChallengeLevelIndex.Value);
            }
            set
            {
                dogChallengeWorldIndex.Value = value.worldIndex;
                dogChallengeLevelIndex.Value = value.levelIndex;
            }
        }
        
        /// <summary>
        /// Both sprite ids default to 0.
        /// </summary>
        readonly Setting<int> profilePictureSpriteId = new Setting<int>("profilePictureSpriteId", 0);
        readonly Setting<int> profileBorderSpriteId = new Setting<int>("profileBorderSpriteId", 0);

        public int ProfilePictureSpriteId
        {
            get
            {
                return profilePictureSpriteId.Value;
            }
            set
            {
                profilePictureSpriteId.Value = value;
            }
        }

        public int ProfileBorderSpriteId
        {
            get
            {
                return profileBorderSpriteId.Value;
            }
            set
            {
                profileBorderSpriteId.Value = value;
            }
        }
    }
}
