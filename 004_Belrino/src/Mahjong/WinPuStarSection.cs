/*
 * Plays the score part of the win popup on enable. It resets the score bar and fills it toward the
 * level's score and stars, handing the bar the gift callback received in InjectData. Before that,
 * butterflies won are added to the tile-set event count, and reaching the configured amount grants
 * that event's tile set. InjectData must run before the object is enabled. OnDisable stops
 * coroutines and clears the data.
 */
using System;
using Belrino.Mahjong.AnalyticsDataDispatching;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class WinPuStarSection : MonoBehaviour
	{
		[SerializeField]
		ScoreBar scoreBar;
		[SerializeField]
		CanvasGroup scoreBarCanvasGroup;

		WinPuData winPUData;
		Action giftTrigger;

		[Tooltip("Duration in seconds of the bar fill animation.")]
		[SerializeField]
		float barFillDuration = 1.5f;

		static AudioController Audio { get { return AudioController.Instance; } }
		static RewardedIntegration RewardedIntegration { get { return DataFramework.Instance.RewardedIntegration; } }
		static UIContextManager UIContext { get { return DataFramework.Instance.UiContextManager; } }
		static UserDataBehaviour UserData { get { return DataFramework.Instance.UserData; } }
		static GameConfigBehaviour GameConfig { get { return DataFramework.Instance.GameConfig; } }
		static VirtualGoodsHandler VGHandler { get { return DataFramework.Instance.VirtualGoodsHandler; } }
		protected static AnalyticsDataDispatcher Analytics{ get { return DataFramework.Instance.AnalyticsDataDispatcher; } }

		public void InjectData(WinPuData newData, Action giftAction)
		{
			giftTrigger = giftAction;
			winPUData = newData;
		}

		void OnEnable()
		{
			scoreBar.Reset();
			scoreBarCanvasGroup.alpha = 1f;

			Audio.PlayAudio(SoundEffectType.LevelWonScoring, 1f);

			// Butterflies are added to the event and tile sets are uploaded only when this level
			// earned some. For example, 8 stored plus 3 won gives 11, which meets an amount of 10.
			if (winPUData.levelResult.butterFlyCount > 0) {
				UserData.Progress.TileSetEvent.ButterflyCount += winPUData.levelResult.butterFlyCount;
				if (UserData.Progress.TileSetEvent.ButterflyCount >= GameConfig.TileSetEventConfiguration.EventWrapper.butterflyAmount)
				{
					// The tile set is granted through a product built on the spot, whose goods
					// hold only that tile-set ID. The product is bought silently, and the claim is
					// sent to analytics instantly.
					GameConfiguration.Product.Goods goods = new GameConfiguration.Product.Goods();

					goods.tileSetIds.Add(GameConfig.TileSetEventConfiguration.EventWrapper.tileSetID);
					GameConfiguration.Product product = new GameConfiguration.Product()
					{
						id = $"tileSetCollected_id:" + GameConfig.TileSetEventConfiguration.EventWrapper.tileSetID,
						goods = goods
					};

					VGHandler.BuyProduct(product, GoodAquiredTracking.Silent, false);
					Analytics.FireTileSetClaimed(Analytics.GenerateTileSetData(0),AnalyticsFireMode.Instant);
				}

				UserData.UploadTileSetsSpecific();
			}

			// barFillDuration sets how long the fill takes, and giftTrigger is passed on as the
			// bar's callback.
			scoreBar.SetProgress(
				winPUData.levelResult.score,
				winPUData.levelResult.starScores,
				winPUData.levelResult.starCount,
				barFillDuration,
				giftTrigger);
		}

		void OnDisable()
		{
			StopAllCoroutines();
			winPUData = null;
		}

		void Awake()
		{
			Assert.IsTrue(scoreBar != null, "scoreBar != null");
		}
	}
}
