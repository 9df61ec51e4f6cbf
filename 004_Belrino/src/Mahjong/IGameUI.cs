namespace Belrino.Mahjong
{
    /// <summary>
    /// The in-game UI: score and combo counter of the level being played.
    /// </summary>
    public interface IGameUI
    {
        void IncreaseScore(int amount);

        void UpdateComboCounter(ComboCounterResult result);

        void ResetComboCounter();

        void ResetGameUI(LevelData level);
    }
}
