using System;

namespace Belrino.Mahjong
{
	/// <summary>
	/// Data for the play popup: the level, its shown number and context, and the action that starts
	/// the level once Play is pressed.
	/// </summary>
	public class PlayPUData : PopupBase.PopupDataBase
	{
		public LevelData level;
		public string levelNumber;
		public bool isHard;
		public LevelContext levelContext;
		public bool isRestarting;
		public Action<LevelData, LevelContext> onPlay;
	}
}
