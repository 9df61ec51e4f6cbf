/*
 * Shows or hides a butterfly-event panel on the map and counts down the event's remaining time.
 * UpdateUI decides visibility. It runs once from Start and again whenever user data raises its
 * butterfly-event or progress events. Those handlers are subscribed in Awake and removed in
 * OnDestroy. While the panel is active, Update rewrites the countdown once per second. When the
 * remaining seconds reach zero, Update clears the butterfly settings and runs the visibility check
 * again. CheckFTUEAvailability applies the same event test for the tile-sets tutorial, which runs
 * before the tile-sets level is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	public class ButterflyUI : MonoBehaviour
	{
		/// <summary>
		/// Seconds between countdown refreshes; Update subtracts frame time from timeUntilUpdate
		/// and refreshes once it drops to zero or below.
		/// </summary>
		private static readonly float TimeBetweenUpdates = 1f;
		private static readonly string DayShort = "day_short";

		[SerializeField] private ButterflyWorldIcon butterflyWorldIcon;
		[SerializeField] private GameObject UIContainer;
		[SerializeField] private Text timeLeftText;
		[SerializeField] private LevelMapBehaviour levelMap;

		[SerializeField] private WorldMapMenu worldMap;
		[SerializeField] private TileSetsAssets assets;

		/// <summary>
		/// Localized short day suffix, read once in Awake and placed between the day count and the
		/// clock.
		/// </summary>
		private string dayTag;
		/// <summary>
		/// Result of the last visibility check; Update only counts down while this is true.
		/// </summary>
		private bool active = false;

		private float timeUntilUpdate = TimeBetweenUpdates;

		private static UserDataBehaviour UserData {
			get { return DataFramework.Instance.UserData; }
		}

		private static GameConfigBehaviour GameConfig {
			get { return DataFramework.Instance.GameConfig; }
		}

		protected void Awake()
		{
			Assert.IsTrue(butterflyWorldIcon != null, "tileSetItem != null");
			Assert.IsTrue(UIContainer != null, "UIContainer != null");
			Assert.IsTrue(timeLeftText != null, "timeLeftText != null");

			Assert.IsTrue(levelMap != null, "levelMap != null");
			Assert.IsTrue(worldMap != null, "worldMap != null");
			Assert.IsTrue(assets != null, "assets != null");

			UserData.ButterFlyEventChanged += OnButterFlyEventChanged;
			UserData.ProgressChanged += OnProgressChanged;
			dayTag = ScriptLocalization.Get(DayShort);
		}

		private void OnProgressChanged(Dictionary<string, string> dict)
		{
			UpdateUI();
		}

		private void OnButterFlyEventChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		private IEnumerator Start()
		{
			yield return null;
			UpdateUI();
		}

		#region private
		public void OnClicked()
		{
		}

		private void UpdateUI()
		{
			try {
				TileSetEventConfiguration.TilesetEventWrapper eventWrapper = GameConfig.TileSetEventConfiguration.EventWrapper;

				bool newActive = true;
				// A tile set id of zero or less, or one the assets don't contain, disables the
				// event and also wipes the stored butterfly settings.
				newActive &= (eventWrapper.tileSetID > 0 && assets.HasTileSet(eventWrapper.tileSetID));

				if (!newActive) {
					UserData.ClearButterflySettings();
				}

				// Visible only if the tile-sets level is reached, the event id isn't -1, the
				// player doesn't already own the set, and seconds remain.
				active = newActive && UserData.Progress.TileSetsLevelReached &&
					(eventWrapper != null && eventWrapper.eventID != -1 && !UserData.Progress.HasTileSet(eventWrapper.tileSetID) && UserData.Settings.ButterflyEventSecondsLeft > 0);

				UIContainer.SetActive(active);

				if (active) {
					// Setting the id also makes the icon look up and show the set's localized
					// name.
					butterflyWorldIcon.TileSetId = eventWrapper != null ? eventWrapper.tileSetID : 0;
				}
			}
			catch (Exception e) {
				// On any exception the error is logged and the container keeps its previous
				// visibility.
				Logger.Log(Logger.LogCode.TileSetError, "Failed to init tile set icon", e.ToString());
			}
		}

		/// <summary>
		/// Returns false once the tutorial has been played or the tile-sets level is reached;
		/// otherwise it uses the same event conditions as UpdateUI. It only ever switches the
		/// container on, never off.
		/// </summary>
		public bool CheckFTUEAvailability()
		{
			try {
				TileSetEventConfiguration.TilesetEventWrapper eventWrapper = GameConfig.TileSetEventConfiguration.EventWrapper;

				if (FTUEManager.Instance.HasPlayedFTUE<TilesetsFTUE>() || UserData.Progress.TileSetsLevelReached) {
					return false;
				}

				bool newActive = eventWrapper.tileSetID > 0 && assets.HasTileSet(eventWrapper.tileSetID);

				if (!newActive) {
					UserData.ClearButterflySettings();
				}

				active = newActive && (eventWrapper.eventID != -1 && !UserData.Progress.HasTileSet(eventWrapper.tileSetID) && UserData.Settings.ButterflyEventSecondsLeft > 0);

				if (active) {
					UIContainer.SetActive(true);
					butterflyWorldIcon.TileSetId = eventWrapper.tileSetID;
				}

				return active;
			}
			catch (Exception e) {
				Logger.Log(Logger.LogCode.TileSetError, "Failed to init tile set icon", e.ToString());
				return false;
			}
		}

		protected void Update()
		{
			if (active) {
				timeUntilUpdate -= Time.deltaTime;

				// update text
				if (timeUntilUpdate <= 0f) {
					// Adds the interval instead of resetting, so overshoot carries over; e.g.
					// -0.02 becomes 0.98.
					timeUntilUpdate += TimeBetweenUpdates;

					// Seconds are truncated to int; e.g. 93784.7 becomes 1 day 02:03:04, shown as
					// 1, dayTag, a space, then 02:03:04.
					TimeSpan timeSpan = new TimeSpan(0, 0, (int)UserData.Settings.ButterflyEventSecondsLeft);

					string dayStr = timeSpan.Days > 0 ? timeSpan.Days + dayTag + " " : string.Empty;

					timeLeftText.text = dayStr + timeSpan.Hours.ToString("00") + ":" + timeSpan.Minutes.ToString("00") + ":" +
						timeSpan.Seconds.ToString("00");

					// When the countdown is over, the settings are cleared and UpdateUI normally
					// hides the panel.
					if (UserData.Settings.ButterflyEventSecondsLeft <= 0) {
						UserData.ClearButterflySettings();
						UpdateUI();
					}
				}
			}
		}

		private void OnDestroy()
		{
			// Unsubscribing is skipped when DataFramework.IsNull, since UserData is reached
			// through DataFramework.Instance.
			if (!DataFramework.IsNull) {
				UserData.ButterFlyEventChanged -= OnButterFlyEventChanged;
				UserData.ProgressChanged -= OnProgressChanged;
			}
		}
		#endregion
	}
}
