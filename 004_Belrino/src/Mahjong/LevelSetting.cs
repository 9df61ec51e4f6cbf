using System;

namespace Belrino.Mahjong
{
    /// <summary>
    /// An entity to contain scores related to the level this belongs to.
    /// </summary>
    public class LevelSetting : MapSetting, IMergable<int, int>
    {
        public LevelSetting()
        {
            // Each field must be registered here, or it is left out of load, save and reset.
            AddSetting(maxScore);
            AddSetting(starred);
            AddSetting(retries);
            AddSetting(starCount);
            AddSetting(redStarCount);
            AddSetting(redStarTournamentId);
        }

        // This is for checking if this level is unlocked
        /// <summary>
        /// The user progress this is tied to.
        /// </summary>
        public UserProgress UserProgress { private get; set; }

        public WorldSetting WorldSetting { private get; set; }

        public Worlds.InternalWorldData WorldData { private get; set; }

        #region New Settings

        private readonly Setting<int> maxScore = new Setting<int>("maxscore", -1);

        /// <summary>
        /// Max score this user got for this level.
        /// </summary>
        public int MaxScore
        {
            get { return maxScore.Value; }
            set { maxScore.Value = value; }
        }

        private readonly Setting<bool> starred = new Setting<bool>("starred", false);

        public override int StarCount
        {
            get
            {
                // The legacy starred flag turns into 3 stars the first time it is read, and is
                // then cleared so this happens only once.
                if (starred.Value)
                {
                    // First time we do manual migration to 3 stars
                    starCount.Value = 3;
                    starred.Value = false;
                }

                return starCount.Value;
            }
            set
            {
                // Always remove starred when the user won this level
                starred.Value = false;

                starCount.Value = value;
            }
        }

        public override bool Unlocked
        {
            get
            {
                // Gated levels need both the claimed gate and a positive score on the level before
                // them; Index - 1 assumes a gated index is never 0.
                if (Index == WorldData.firstGatedLevelIndex)
                {
                    // show the level only if the previous level is completed normally and 
                    //  the retrieve gate rewards do button has been used.
                    if (WorldSetting.Collection.GateClaimed && WorldSetting.Levels[Index - 1].MaxScore > 0)
                    {
                        return true;
                    }
                    return false;
                }
                if (Index == WorldData.secondGatedLevelIndex)
                {
                    if (WorldSetting.Collection.SecondGateClaimed && WorldSetting.Levels[Index - 1].MaxScore > 0)
                    {
                        return true;
                    }
                    return false;
                }

                // Non-gated levels unlock once overall progress reaches this world and index.
                return UserProgress.Max >= new WorldLevelIndex(WorldSetting.Index, Index);
            }
        }

        #endregion New Settings

        private readonly Setting<int> retries = new Setting<int>("retries", 0);

        /// <summary>
        /// Retries for this level.
        /// </summary>
        public int Retries
        {
            get { return retries.Value; }
            set { retries.Value = value; }
        }

        /// <summary>
        /// When a level won is detected, this is what it needs to run
        ///     to update the setting.
        /// </summary>
        public void Won(uint score, int starCount, int absLevelNumber, bool butterflyMode = false)
        {
            // Score is unsigned, so the only invalid value the assert can catch is zero.
            UnityEngine.Debug.Assert(score != 0, "Score < 0 is invalid.");

            // Check if the user can participate at this point
            bool LeaderboardCanParticipate =
                DataFramework.Instance.Leaderboard.CanParticipate;

            // Update maximum score if it is better than what has been saved
            if (MaxScore < (int)score)
            {
                // Only raises the best score, never lowers it; the cast assumes score fits in an
                // int.
                MaxScore = (int)score;
            }

            // Starting the level results in a reset of the retries, 
            // even a sucessful complete only has one retry
            Retries = 0;

            // Determine how many stars the user earned
            if (!butterflyMode)
            {
                // Stars never go down; butterfly mode leaves both stars and red stars untouched.
                StarCount = Math.Max(StarCount, starCount);
            }

            // The 12 stars is a data set that gets reseted 
            // for each leaderboard/tournament this user participates in.
            if (LeaderboardCanParticipate && !butterflyMode)
            {
                var currentTournamentId = DataFramework.Instance.Leaderboard.Leaderboard.tournamentInfo.tournament;

                // Evaluate Red Star conditions
                if (absLevelNumber > DataFramework.Instance.GameConfig.GameConfiguration.ui.leaderboards.minLevel)
                {
                    // Reset parameters on new tournament
                    if (RedStarTournamentId != currentTournamentId)
                    {
                        // A different tournament id resets the count before the new score is
                        // applied; for example, id 5 saved and 6 current gives 0, then the max
                        // with this win.
                        RedStarCount = 0;
                        RedStarTournamentId = currentTournamentId;
                    }

                    // In leaderboard, tournament < 0 indicates repeating weekly leaderboard
                    if (currentTournamentId >= 0)
                    {
                        // Negative ids still get recorded above, but they award no red stars.
                        RedStarCount = Math.Max(RedStarCount, starCount);
                    }
                }
                else
                {
                    // Reset when trying to play under level
                    RedStarCount = 0;
                }
            }
            else
            {
                // Reset when trying to play outside or no tournament
                RedStarCount = 0;
            }
        }

        #region IMergable Impl

        /// <summary>
        /// Exposes the tournament id and red star count for merging records of the same tournament.
        /// </summary>
        int IMergable<int, int>.Id
        {
            get
            {
                return RedStarTournamentId;
            }
            set
            {
                RedStarTournamentId = value;
            }
        }

        int IMergable<int, int>.Count
        {
            get
            {
                return RedStarCount;
            }
            set
            {
                RedStarCount = value;
            }
        }

        private readonly Setting<int> starCount = new Setting<int>("starCount", 0);
        private readonly Setting<int> redStarCount = new Setting<int>("redStarCount", 0);
        /// <summary>
        /// -1 is the default, so a first win in a tournament other than -1 always resets the count.
        /// </summary>
        private readonly Setting<int> redStarTournamentId = new Setting<int>("redStarTournamentId", -1);

        public int RedStarCount
        {
            get
            {
                return redStarCount.Value;
            }
            set
            {
                redStarCount.Value = value;
            }
        }

        public int RedStarTournamentId
        {
            get
            {
                return redStarTournamentId.Value;
            }
            set
            {
                redStarTournamentId.Value = value;
            }
        }

        #endregion IMergable Impl
    }
}
