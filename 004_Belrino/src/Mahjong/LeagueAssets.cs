using System;
using UnityEngine;

namespace Belrino.Mahjong
{
	/// <summary>
	/// The badge sprites of each league: background, promotion and relegation arrows.
	/// </summary>
	[CreateAssetMenu(menuName = "Leaderboard/LeagueAssets", fileName = "LeagueAssets")]
	public class LeagueAssets : ScriptableObject
	{
		[Serializable]
		public class Entry
		{
			public LeagueClass league;
			public Sprite background;
			public Sprite up;
			public Sprite down;
		}

		[SerializeField]
		Entry[] entries = new Entry[0];

		/// <summary>
		/// Leaves the sprites null for a league without an entry.
		/// </summary>
		public void GetAssets(LeagueClass league, out Sprite background, out Sprite up, out Sprite down)
		{
			background = up = down = null;
			foreach (var entry in entries)
			{
				if (entry.league == league)
				{
					background = entry.background;
					up = entry.up;
					down = entry.down;
				}
			}
		}
	}
}
