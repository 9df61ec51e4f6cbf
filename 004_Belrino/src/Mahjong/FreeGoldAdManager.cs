namespace Belrino.Mahjong
{
	/// <summary>
	/// Free gold for watching rewarded videos, with a bigger reward for an additional watch.
	/// </summary>
	public class FreeGoldAdManager : RewardedAdLoadingBehaviour
	{
		public GameConfiguration.Product CurrentProduct { get; private set; }

		public GameConfiguration.Product AdditionalProduct { get; private set; }

		public void GrantReward()
		{
		}

		public void OnAdditionalWatchClicked()
		{
		}

		protected override void RewardedVideoShown()
		{
		}

		protected override void RewardedVideoSkipped()
		{
		}
	}
}
