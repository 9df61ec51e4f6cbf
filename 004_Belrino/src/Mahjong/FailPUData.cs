/*
 * Popup data with public fields for the game controller, level starter, level, level context and
 * level result.
 */
using UnityEngine;
using I2.Loc;

namespace Belrino.Mahjong
{
	public class FailPUData : PopupBase.PopupDataBase
	{
		public GameController gameController;
		public ILevelStartLocation levelStarter;
		public LevelData level;
		public LevelContext levelContext;
		public LevelResultData levelResult;
	}
}
