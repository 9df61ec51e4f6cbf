/*
 * Data for the win popup: level, progress, level starter and first-win flag. A LevelResultData
 * adds the score, star scores, star count, new-star flag and butterfly details.
 */
using JetBrains.Annotations;
using Belrino.Mahjong;

namespace Belrino.Mahjong
{
	public class WinPuData : PopupBase.PopupDataBase
	{
		public ILevelStartLocation levelStarter;

		public UserProgress.ProgressStruct progress;
		public LevelData level;
		public LevelResultData levelResult;
		public bool wasFirstWinOfLevel;
	}

	public class LevelResultData
	{
		public bool butterflyMode;
		public int score;
		public float[] starScores;
		public int starCount;
		public bool isNewStar;
		public int butterFlyCount;
	}
}
