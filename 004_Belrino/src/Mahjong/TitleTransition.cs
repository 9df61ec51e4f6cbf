/*
 * Plays the transition from the world map into one city's level map. PlayTitleTransition disables
 * the transition raycasters and waits for the plane transition. It then shows the world map and
 * its UI, and calls OpenCityMap, which starts the city's bundle load and waits for it.
 * AskForDownload and OnLoadingFailed are passed to that load as callbacks. They share two flags
 * with OpenCityMap, and these flags decide whether the level map opens and whether an error popup
 * appears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommandLibrary;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using UI = UnityEngine.UI;
using UnityEngine.SceneManagement;

using ButtonTag = Belrino.UI.ButtonTag;

namespace Belrino.Mahjong
{
	public class TitleTransition : MonoBehaviour
	{
		private static AudioController AudioController
		{
			get { return Belrino.Mahjong.AudioController.Instance; }
		}

		private static ScreenObserver ScreenObserver
		{
			get { return DataFramework.Instance.ScreenObserver; }
		}

		private static GameConfigBehaviour GameConfig
		{
			get { return DataFramework.Instance.GameConfig; }
		}

		private static AssetBundleManager BundleManager
		{
			get { return DataFramework.Instance.AssetBundleManager; }
		}

		private static UserDataBehaviour UserData
		{
			get { return DataFramework.Instance.UserData; }
		}

		private static PopupManager PopupManager
		{
			get { return Belrino.Mahjong.PopupManager.Instance; }
		}

		[SerializeField] private GraphicRaycaster[] transitionRaycasters;
		[SerializeField] private WorldMapMenu worldMapMenu;
		[SerializeField] private GameObject worldUI;
		[SerializeField] private LevelMapBehaviour levelMapMenu;

		/// <summary>
		/// Reset to true by each OpenCityMap call. Only OnLoadingFailed clears it, and the final
		/// queued step is guarded by it.
		/// </summary>
		private bool loadingBundleSucceed;
		/// <summary>
		/// Set when the player declines the download, so that OnLoadingFailed shows no connection
		/// error.
		/// </summary>
		private bool downloadDismissed;

		public void PlayTitleTransition(string cityName,
			Action onFinish)
		{
			transitionRaycasters.Foreach(
				(GraphicRaycaster r) => r.enabled = false);
			var queue = new CommandQueue();
			queue.Enqueue(Commands.Coroutine(() =>
				PopupManager.Instance.WaitForTransitionIn(TransitionType.Plane)));
			queue.Enqueue(Commands.Do(() =>
			{
				worldMapMenu.SetActive(true);
				worldUI.SetActive(true);
			}));
			queue.Enqueue(Commands.Do(() => OpenCityMap(cityName, onFinish)));
			StartCoroutine(queue.WaitTillFinished());
		}

		private void OpenCityMap(string cityName, Action onFinish)
		{
			Assert.IsFalse(cityName.IsNullOrEmpty(), "cityName.IsNullOrEmpty()");
			StopwatchLogger.StartLogging();

			var cityIndex = GameConfig.Worlds.GetWorldIndex(cityName);

			// A load is expected when no world data is held or the held data belongs to another
			// city. In that case the wait lasts at least 0.5 s instead of 0.01 s.
			var lazyLoad = BundleManager.CurrentWorldData == null ||
			               BundleManager.CurrentWorldName != cityName;

			UserData.NonPersistent.WorldIndex = cityIndex;

			downloadDismissed = false;

			loadingBundleSucceed = true;
			DataFramework.Instance.ButtonBlockManager.BlockButtons(
				exclude: ButtonTag.None);

			var queue = new CommandQueue();

			queue.Enqueue(
				Commands.Parallel(
					Commands.Coroutine(() => WaitForBundleUpdate(cityName)),
					Commands.WaitForSeconds(lazyLoad ? 0.5f : 0.01f)));

			queue.Enqueue(Commands.Require(() => loadingBundleSucceed,
				Commands.WaitForSeconds(0.5),
				Commands.Do(() =>
				{
					worldMapMenu.CurrentCityName = cityName;
					worldMapMenu.SetActive(false);
					levelMapMenu.SetActive(true);
					levelMapMenu.WorldData = BundleManager.CurrentWorldData;
					levelMapMenu.Activated = true;
					ScreenObserver.Current = Screens.LevelMap;
					onFinish.Invoke();

					transitionRaycasters
						.Foreach((GraphicRaycaster r) => r.enabled = true);

					Destroy(transform.parent.gameObject);

					levelMapMenu.AfterFirstLoad();
					Resources.UnloadUnusedAssets();
				})
			));

			// The queue runs on levelMapMenu because Unity stops the coroutines of a destroyed
			// object, and the queue destroys this component's parent object, this one included.
			levelMapMenu.StartCoroutine(queue.WaitTillFinished());
		}

		private IEnumerator AskForDownload()
		{
			// Stays null until a popup button sets it. The loop below polls it every frame.
			bool? downloadAllowed = null;

			var yesNoData = new YesNoData
			{
				onOption1 = () =>
				{
					PopupManager.Instance.ClosePU(playSound: false);
					downloadAllowed = true;
					downloadDismissed = false;
				},
				onOption2 = () =>
				{
					PopupManager.Instance.ClosePU(playSound: false);
					downloadAllowed = false;
					downloadDismissed = true;
				},
				locaIdHeader = "pu_downloadRequired_header",
				locaIdText = "pu_downloadRequired_body",
			};

			PopupManager.Instance.ShowPU(PopupType.YesNo, OpenFlags.None,
				data: yesNoData);

			// re-enable raycasters for yesNo popup
			DataFramework.Instance.ButtonBlockManager.UnBlockButtons();

			while (downloadAllowed.HasValue == false)
			{
				yield return null;
			}

			// Disable raycasters again
			DataFramework.Instance.ButtonBlockManager.BlockButtons(
				exclude: ButtonTag.None);

			// The player's choice is the last value yielded: true for yes, false for no.
			yield return downloadAllowed.Value;
		}

		private void OnLoadingFailed()
		{
			DataFramework.Instance.ButtonBlockManager.UnBlockButtons();

			// re-enable raycasters for error popup
			transitionRaycasters
				.Foreach((GraphicRaycaster r) => r.enabled = true);
			PopupManager.Instance.TransitionOut();

			loadingBundleSucceed = false;

			// No connection error is shown after the player has declined the download in
			// AskForDownload.
			if (downloadDismissed == false)
			{
				PopupManager.Instance.ShowErrorPU(
					ErrorType.NoInternetConnection);
			}
		}

		private IEnumerator<CommandDelegate> WaitForBundleUpdate(string data)
		{
			BundleManager.LoadCityMap(data, AskForDownload, OnLoadingFailed);

			// Polls once per frame until the bundle manager no longer reports a load in progress,
			// so the parallel wait in OpenCityMap cannot end earlier.
			while (BundleManager.IsLoading)
			{
				yield return Commands.WaitForFrames(1);
			}
		}

		private void Awake()
		{
			// Spawns the popup, FTUE and audio singletons that this transition calls.
			PopupManager.Spawn();
			FTUEManager.Instance.Spawn();
			AudioController.Spawn();

			Assert.IsTrue(worldMapMenu != null, "worldMapMenu != null");
			Assert.IsTrue(worldUI != null, "worldUI != null");
		}
	}
}
