/*
 * Data handed to the continue popup: game controller, continue count, special type, tiles and
 * butterflies left, and two level flags.
 */
using JetBrains.Annotations;

namespace Belrino.Mahjong
{
	public class ContinuePUData : PopupBase.PopupDataBase
	{
		public GameController gameController;
		public int continueCount;
		public SpecialType specialType;
		public int tilesLeft;
		public int butterflies;
		public bool isHard;
		public bool isButterflyLevel;
	}
}
