using System;
using System.Collections.Generic;
using System.Linq;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	/// <summary>
	/// One board: its tiles, goals, seeds, difficulty and star scores. Hashes[0] is the level hash,
	/// Hashes[1] the hash without scores.
	/// </summary>
	public class LevelData : ScriptableObject, IHashable
	{
		/// <summary>
		/// Features a level contains; levels are only offered once the tutorial of each feature was
		/// reached.
		/// </summary>
		[Flags]
		public enum FeatureFlags
		{
			None = 0,
			Teddy = 1 << 0,
			Gold = 1 << 1,
			Stone = 1 << 2,
			SuperStone = 1 << 3,
			Time = 1 << 4,
			OpaqueSuperEnvelope = 1 << 5,
			OpaqueEnvelope = 1 << 6,
			Luggage = 1 << 7
		}

		[SerializeField] private int absoluteLevelNumber;
		[SerializeField] private WorldLevelIndex worldLevelIndex;
		[SerializeField] private GoalDefinition goalDefinition;
		[SerializeField] private SeedIntervals seedIntervals;
		[SerializeField] private FeatureFlags features;
		[SerializeField] private bool isHard;
		[SerializeField] private bool isHiddenHard;
		[SerializeField] private int minRetryCount;
		[SerializeField] private float hardLevelDifficulty;
		[SerializeField] private float hardLevelDifficultyBeforeWon;
		[SerializeField] private float normalLevelDifficultyModifier;
		[SerializeField] private float zeroBucketProbability;
		[SerializeField] private float firstStarScore;
		[SerializeField] private float secondStarScore;
		[SerializeField] private float thirdStarScore;
		[SerializeField] private string hashString;
		[SerializeField] private string noScoreHashString;
		[SerializeField] private List<TileData> tiles;

		private static GameConfiguration.GameConfigurationWrapper GameConfiguration
		{
			get { return DataFramework.Instance.GameConfig.GameConfiguration; }
		}

		#region Properties

		public int AbsoluteLevelNumber
		{
			get { return absoluteLevelNumber; }
			set { absoluteLevelNumber = value; }
		}

		public WorldLevelIndex WorldLevelIndex
		{
			get { return worldLevelIndex; }
			set { worldLevelIndex = value; }
		}

		public GoalDefinition GoalDefinition
		{
			get { return goalDefinition; }
		}

		public SeedIntervals SeedIntervals
		{
			get { return seedIntervals; }
		}

		public FeatureFlags Features
		{
			get { return features; }
		}

		public bool IsHard
		{
			get { return isHard; }
		}

		public bool IsHiddenHard
		{
			get { return isHiddenHard; }
		}

		public int MinRetryCount
		{
			get { return minRetryCount; }
		}

		public float HardLevelDifficulty
		{
			get { return hardLevelDifficulty; }
		}

		public float HardLevelDifficultyBeforeWon
		{
			get { return hardLevelDifficultyBeforeWon; }
		}

		public float NormalLevelDifficultyModifier
		{
			get { return normalLevelDifficultyModifier; }
		}

		public float ZeroBucketProbability
		{
			get { return zeroBucketProbability; }
		}

		public float FirstStarScore
		{
			get { return firstStarScore; }
		}

		public float SecondStarScore
		{
			get { return secondStarScore; }
		}

		public float ThirdStarScore
		{
			get { return thirdStarScore; }
		}

		/// <summary>
		/// The three star thresholds in rising order.
		/// </summary>
		public float[] StarScores
		{
			get { return new[] { firstStarScore, secondStarScore, thirdStarScore }; }
		}

		public string[] Hashes
		{
			get { return new[] { hashString, noScoreHashString }; }
		}

		public IEnumerable<TileData> Tiles
		{
			get { return tiles; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Number of star thresholds the score reaches, e.g. thresholds 100/200/300 and score 250
		/// give 2.
		/// </summary>
		public int GetStarsForScore(int score)
		{
			return StarScores.Count(s => score >= s);
		}

		/// <summary>
		/// A level needs tiles, rising star scores and a goal its tiles can reach.
		/// </summary>
		public void CheckAsserts()
		{
			Assert.IsFalse(tiles.IsNullOrEmpty(), "tiles.IsNullOrEmpty()");
			Assert.IsTrue(goalDefinition != null, "goalDefinition != null");
			Assert.IsTrue(firstStarScore <= secondStarScore && secondStarScore <= thirdStarScore, "firstStarScore <= secondStarScore && secondStarScore <= thirdStarScore");
			Assert.IsTrue(goalDefinition.TeddyTilesToClear <= tiles.Count(t => t.Type == TileType.Teddy), "goalDefinition.TeddyTilesToClear <= teddy tiles");
			Assert.IsTrue(goalDefinition.TrunksToPack <= tiles.Count(t => t.Type == TileType.Trunk), "goalDefinition.TrunksToPack <= trunk tiles");
		}

		/// <summary>
		/// Gift of a won level: the first box (index 0) also carries the souvenirs the gate's hit
		/// list drops when the win moved the progress on or reached the closed gate; later boxes
		/// hold goods only.
		/// </summary>
		public GiftData CreateLevelGift(WorldData world, CollectionSetting collection, int gate,
			UserProgress.ProgressStruct progress, int absLevel, uint openedCount)
		{
			var tiers = GameConfiguration.ui.levelGifts.Where(g => absLevel >= g.minLevel).OrderByDescending(g => g.minLevel);
			var gift = CreateGift(tiers.FirstOrDefault(), openedCount);
			if (openedCount == 0 && (progress.HasLevelProgress || progress.ClosedGateReached) && gate < world.BarrierCollections.Length)
			{
				var open = world.CollectablesForGateIndex((uint)gate).Where(i => !collection.Collectables[i].Claimed).ToList();
				for (int count = collection.ProgressHitList(world, gate); count > 0 && open.Count > 0; count--)
				{
					gift.collectables.Add(open.TakeRandom());
				}
			}
			RandomizeGoods(gift);
			return gift;
		}

		/// <summary>
		/// Gift of a won butterfly level, goods only.
		/// </summary>
		public GiftData CreateButterflyGift(uint openedCount)
		{
			var gift = CreateGift(GameConfiguration.ui.butterflyGift, openedCount);
			RandomizeGoods(gift);
			return gift;
		}

		/// <summary>
		/// Box index 0, 1 and 2 (and above) take tier 1, 2 and 3 of the gift definition.
		/// </summary>
		private static GiftData CreateGift(GameConfiguration.UI.LevelGift definition, uint openedCount)
		{
			Assert.IsTrue(definition != null, "definition != null");
			var tier = Math.Min(openedCount, 2u);
			var ids = new[] { definition.tier1_id, definition.tier2_id, definition.tier3_id };
			return new GiftData
			{
				giftType = GiftType.LevelWon1 + (int)tier,
				productId = ids[tier]
			};
		}

		/// <summary>
		/// Goods are rolled from the tier's product; the souvenirs already in the box use up part
		/// of its value.
		/// </summary>
		private static void RandomizeGoods(GiftData gift)
		{
			var product = GameConfiguration.GetProductById(gift.productId);
			Assert.IsTrue(product != null, "product != null");
			product.RandomizeGoods(GameConfiguration, gift.collectables.Count);
			gift.goods = product.goods;
		}

		#endregion
	}
}
