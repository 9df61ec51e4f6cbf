/*
 * Checks that the user data held by DataFramework survives a restart and that it drives hearts,
 * gold purchases and daily challenges. Each test calls DataFrameworkSetup.Start and writes through
 * the UserData shortcut. It then steps the engine or starts again with restart: true, so values
 * are read back after a reload. Dispose stops the framework after every test. The "Engine"
 * collection makes xUnit run these tests one at a time alongside the other engine tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belrino.Mahjong;
using LitJson;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Data
{
    [Collection("Engine")]
    public class UserDataTests : IDisposable
    {
        public void Dispose()
        {
            DataFrameworkSetup.Stop();
        }

        private static UserDataBehaviour UserData
        {
            get { return DataFramework.Instance.UserData; }
        }

        [Fact]
        public void ProgressConsumablesAndSettingsSurviveARestart()
        {
            DataFrameworkSetup.Start();
            UserData.Progress.MaxLevel = 3;
            UserData.Progress.Worlds[0].Levels[2].MaxScore = 1234;
            UserData.Consumables.Gold = 77;
            UserData.Settings.MusicEnabled = false;
            // The engine step comes before the restart, so whatever the step does with the changed
            // values has run by the time the data is loaded again.
            Engine.Step();

            DataFrameworkSetup.Start(restart: true);

            Assert.Equal(3, UserData.Progress.MaxLevel);
            Assert.Equal(1234, UserData.Progress.Worlds[0].Levels[2].MaxScore);
            Assert.Equal(77, UserData.Consumables.Gold);
            Assert.False(UserData.Settings.MusicEnabled);
            // After the reload the first world is still expected to list 10 levels, so writing
            // level index 2 neither shrank nor grew it.
            Assert.Equal(10, UserData.Progress.Worlds[0].Levels.Count);
        }

        [Fact]
        public void HeartsRefillAndUnlimitedHeartsExpireWhileTheAppIsAway()
        {
            DataFrameworkSetup.Start();
            UserData.Consumables.Hearts = 2;
            UserData.Consumables.AddUnlimitedHeartSeconds(1800f);
            Assert.True(UserData.Consumables.UnlimitedHeartsActive);
            // Losing focus is expected to leave setting.focusLostTime in the UserSettings pref,
            // which the hook below edits before the next start.
            Engine.Focus(false);

            // An hour away with a respawn time of 30 minutes brings two hearts back.
            DataFrameworkSetup.Start(restart: true, beforeStart: persistent =>
            {
                // The hook runs before the framework starts again. It rewrites focusLostTime one
                // hour into the past inside the string map stored as JSON under UserSettings, so
                // the reload sees an hour away.
                var settings = JsonMapper.ToObject<Dictionary<string, string>>(PlayerPrefs.GetString("UserSettings"));
                settings["setting.focusLostTime"] = DateTime.UtcNow.AddHours(-1).ToString();
                PlayerPrefs.SetString("UserSettings", JsonMapper.ToJson(settings));
            });
            Engine.Step();

            // Worked through: 2 hearts plus one per 30 minutes over 60 minutes gives 4. The 1800
            // unlimited seconds are used up within the hour, and a new wait of 1700 to 1800
            // seconds runs for the next heart.
            Assert.Equal(4, UserData.Consumables.Hearts);
            Assert.False(UserData.Consumables.UnlimitedHeartsActive);
            Assert.InRange(UserData.Consumables.NextHeartInSeconds, 1700f, 1800f);
        }

        [Fact]
        public void BuyingWithGoldNeedsEnoughGold()
        {
            DataFrameworkSetup.Start();
            var bomb = DataFramework.Instance.GameConfig.GameConfiguration.GetProductById("powerup_bomb");
            UserData.Consumables.Gold = 50;

            // With 50 gold the first buy succeeds and the second is refused; 10 gold left means
            // the bomb costs 40, and one bomb is owned.
            var bought = DataFramework.Instance.VirtualGoodsHandler.BuyProduct(bomb, GoodAquiredTracking.Silent);
            var refused = DataFramework.Instance.VirtualGoodsHandler.BuyProduct(bomb, GoodAquiredTracking.Silent);

            Assert.Equal(VirtualGoodsHandler.ConsumeVirtualGoodResponseType.Successful, bought);
            Assert.Equal(VirtualGoodsHandler.ConsumeVirtualGoodResponseType.InsufficentQuantity, refused);
            Assert.Equal(10, UserData.Consumables.Gold);
            Assert.Equal(1, UserData.Consumables.GetPowerUpAmount(SpecialType.Bomb));
        }

        [Fact]
        public void DailyChallengesProgressWithWonLevelsAndAreClaimed()
        {
            DataFrameworkSetup.Start();
            UserData.Progress.MaxLevel = 5;
            Engine.Step();
            var challenges = DataFramework.Instance.Challenges;
            Assert.True(challenges.StartedDailies);

            // Level 6 is one past MaxLevel 5, won with a high score, 500 matches and three stars;
            // six such wins are expected to make three dailies claimable.
            var levelData = new Belrino.Mahjong.AnalyticsDataDispatching.AnalyticsLevelData { AbsoluteLevelNumber = 6, Score = 100000, MatchesDone = 500, Starred = 3 };
            for (int i = 0; i < 6; i++)
            {
                DataFramework.Instance.AnalyticsDataDispatcher.FireLevelWon(levelData);
            }

            Assert.Equal(3, challenges.ClaimableDailyChallangeCount());
            // Setting Claimed on one challenge takes it out of the claimable count, so 3 becomes
            // 2.
            challenges.GetDailyChallenges()[0].Claimed = true;
            Assert.Equal(2, challenges.ClaimableDailyChallangeCount());
        }

        [Fact]
        public void DailyChallengesStillProgressAfterARestart()
        {
            DataFrameworkSetup.Start();
            UserData.Progress.MaxLevel = 5;
            Engine.Step();
            // The sum of Collected before the restart is the baseline that a single win after the
            // restart must raise.
            var collected = DataFramework.Instance.Challenges.GetDailyChallenges().Sum(c => c.Collected);

            DataFrameworkSetup.Start(restart: true);
            DataFramework.Instance.AnalyticsDataDispatcher.FireLevelWon(new Belrino.Mahjong.AnalyticsDataDispatching.AnalyticsLevelData { AbsoluteLevelNumber = 6, Score = 100000, MatchesDone = 500, Starred = 3 });

            Assert.True(DataFramework.Instance.Challenges.GetDailyChallenges().Sum(c => c.Collected) > collected);
        }
    }
}
