using System;

namespace Belrino.Mahjong
{
    /// Stores state for determining when to ask users for a rating (on supported platforms like Google Play, iOS AppStore)
    public class UserRateMe : Setting
    {
        private readonly Setting<bool> rated = new Setting<bool>("rated", false);
        private readonly Setting<bool> doesNotWantToRate = new Setting<bool>("doesNotWantToRate", false);
        private readonly Setting<string> nextReminderLevel = new Setting<string>("nextReminderLevel", string.Empty);
        private readonly Setting<DateTime> lastAskedDate = new Setting<DateTime>("lastAskedDate", DateTime.MinValue);
        private readonly Setting<string> lastAskedVersion = new Setting<string>("lastAskedVersion", string.Empty);

        public UserRateMe()
        {
            Name = "rateMe";

            AddSetting(rated);
            AddSetting(doesNotWantToRate);
            AddSetting(nextReminderLevel);
            AddSetting(lastAskedDate);
            AddSetting(lastAskedVersion);
        }

        public bool Rated
        {
            get { return rated.Value; }
            set { rated.Value = value; }
        }

        public bool DoesNotWantToRate
        {
            get { return doesNotWantToRate.Value; }
            set { doesNotWantToRate.Value = value; }
        }

        public string NextReminderLevel
        {
            get { return nextReminderLevel.Value; }
            set { nextReminderLevel.Value = value; }
        }

        public DateTime LastAskedDate
        {
            get { return lastAskedDate.Value; }
            set { lastAskedDate.Value = value; }
        }

        public string LastAskedVersion
        {
            get { return lastAskedVersion.Value; }
            set { lastAskedVersion.Value = value; }
        }

        /// <summary>
        /// LastAskedDate is compared with today's date, so a time part on it can push the next ask
        /// one more day; the default MinValue allows asking at once.
        /// </summary>
        public bool CanRate()
        {
            //User can rate if:
            //  1. User has not rated yet
            //  2. User has not previously selected 'no' on Rate Us
            //  3. User was last asked before today

            return !Rated && !DoesNotWantToRate && DateTime.UtcNow.Date > LastAskedDate;
        }

        /// <summary>
        /// Should show Rate Us based on Level index
        /// </summary>
        /// <param name="currentIndex">Current level index</param>
        /// <returns>Returns true if Should show Rate Me</returns>
        public bool CanShowRateMe(WorldLevelIndex currentIndex)
        {
            // NextReminderLevel defaults to an empty string, which is parsed here, so callers set
            // it before use.
            return currentIndex >= WorldLevelIndex.Parse(NextReminderLevel);
        }
    }

    /// <summary>
    /// Tracks user data from a session
    /// </summary>
    public class SessionSetting : IndexedSetting
    {
        /// <summary>
        /// Stored under the key "intValue" with a default of 5, whatever the field name says.
        /// </summary>
        private readonly Setting<int> wonLevels = new Setting<int>("intValue", 5);

        public SessionSetting()
        {
            AddSetting(wonLevels);
        }

        public int Value
        {
            get { return wonLevels.Value; }
            set { wonLevels.Value = value; }
        }
    }
}
