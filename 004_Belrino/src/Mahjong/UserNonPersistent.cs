/*
 * Groups two integer settings, the world index and the level index, both starting at 0, under the
 * name "nonPersistent". Its properties and events forward straight to the inner Setting objects.
 */
namespace Belrino.Mahjong
{
	public class UserNonPersistent : Setting
	 {
			public UserNonPersistent()
			{
					Name = "nonPersistent";
					// Field initializers run before the constructor body, so both settings already
					// exist here even though they are declared below.
					AddSetting(worldIndex);
					AddSetting(levelIndex);
			}

			readonly Setting<int> worldIndex = new Setting<int>("worldIndex", 0);
			public int WorldIndex { get { return worldIndex.Value; } set { worldIndex.Value = value; } }
			public event ChangedEventHandler WorldIndexChanged { add { worldIndex.Changed += value; } remove { worldIndex.Changed -= value; } }

			readonly Setting<int> levelIndex = new Setting<int>("levelIndex", 0);
			public int LevelIndex { get { return levelIndex.Value; } set { levelIndex.Value = value; } }
			public event ChangedEventHandler LevelIndexChanged { add { levelIndex.Changed += value; } remove { levelIndex.Changed -= value; } }
	 }
}
