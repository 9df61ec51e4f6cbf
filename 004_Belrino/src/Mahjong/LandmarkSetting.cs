/*
 * Stores a landmark's claimed and unlocked flags as child settings registered in the constructor,
 * where claiming implies unlocking.
 */
namespace Belrino.Mahjong
{
    public class LandmarkSetting : IndexedSetting
    {
        public bool Claimed
        {
            get
            {
                return claimed.Value;
            }

            set
            {
                claimed.Value = value;
            }
        }

        public bool Unlocked
        {
            get
            {
                if (Claimed)
                {
                    // Reading Unlocked after a claim writes the flag back, so the stored value
                    // catches up even if it was never set directly.
                    unlocked.Value = true;
                }

                return unlocked.Value;
            }

            set
            {
                unlocked.Value = value;
            }
        }

        private readonly Setting<bool> claimed = new Setting<bool>("claimed", false);
        private readonly Setting<bool> unlocked = new Setting<bool>("unlocked", false);

        public LandmarkSetting()
        {
            AddSetting(unlocked);
            AddSetting(claimed);
        }
    }
}
