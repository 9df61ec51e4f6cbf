/*
 * Shows the event tile set's localized name and a countdown clock. Setting TileSetId finds the
 * matching entry in the game configuration's tile-sets popup list and localizes the name from its
 * loc tag. Update refreshes the timer once per second, but only while the timer text exists and is
 * active. The remaining seconds come from the user's butterfly settings.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	public class ButterflyWorldIcon : MonoBehaviour
	{
		private static readonly float TimeBetweenUpdates = 1f;
		private static readonly string DayShort = "day_short";

		[SerializeField] private Text setName;
		[SerializeField] private Text timerText;
		[SerializeField] private TileSetsAssets tileSets;
		[SerializeField] private Image frameImage;

		private string dayTag;
		private int collected;
		private int goal;

		private float timeUntilUpdate = TimeBetweenUpdates;

		public int TileSetId {
			get { return tileSetId; }
			set {
				tileSetId = value;
				GameConfiguration.UI.TileSetsPopup.TileSet tileSet =
					DataFramework.Instance.GameConfig.GameConfiguration.ui.tileSetsPopup.tileSets.Find(t => t.tileSetId == value);
				setName.text = ScriptLocalization.Get("tileSet_" + tileSet.locTagId);
			}
		}

		public ILevelStartLocation LevelStarter { get; set; }

		/// <summary>
		/// Rearms the one-second timer, then prints the same optional-days plus hh:mm:ss format as
		/// ButterflyUI, using truncated seconds.
		/// </summary>
		private void UpdateTimeText()
		{
			// update time
			timeUntilUpdate += TimeBetweenUpdates;
			TimeSpan timeSpan = new TimeSpan(0, 0, (int)DataFramework.Instance.UserData.Settings.ButterflyEventSecondsLeft);

			string dayStr = timeSpan.Days > 0 ? timeSpan.Days + dayTag + " " : string.Empty;
			timerText.text = dayStr + timeSpan.Hours.ToString("00")
				+ ":" + timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00");
		}

		private int tileSetId;

		protected void Update()
		{
			// The countdown pauses while the timer text object is inactive, so the first refresh
			// after it reappears may come sooner than a full second.
			if (timerText != null && timerText.gameObject.activeSelf) {
				timeUntilUpdate -= Time.deltaTime;

				// update text
				if (timeUntilUpdate <= 0f) {
					UpdateTimeText();
				}
			}
		}

		protected void Awake()
		{
			Assert.IsTrue(setName != null, "setName != null");
			Assert.IsTrue(tileSets != null, "tileSets != null");
			Assert.IsTrue(frameImage != null, "frameImage != null");
			dayTag = ScriptLocalization.Get(DayShort);
		}
	}
}
