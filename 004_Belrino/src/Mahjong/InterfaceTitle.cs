/*
 * Runs the title screen from the end of initial loading until the world map opens. PassObjects is
 * the entry point. It reparents a transferred object, carries over the previous loading bar's fill
 * and starts FinishInitialLoading. That coroutine reports load times and loads the city map of the
 * player's world while advancing the bar. It then waits for Facebook and pending user-data syncs,
 * fades the bar and reveals the Facebook and play buttons. The button handlers share a global
 * button block: each handler returns while it is set. EnterWorldMap then plays the title
 * transition for the world chosen during loading.
 */
#region Using Statements
using System;
using System.Collections;
using CommandLibrary;
using Facebook.Unity;
using I2.Loc;
using Belrino.Mahjong.AnalyticsDataDispatching;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
#endregion

namespace Belrino.Mahjong
{
	public class InterfaceTitle : MonoBehaviour, IBackButtonListener
	{
		#region Constants
		/// <summary>
		/// Seconds waited after the city map has loaded, before waiting on Facebook initialization.
		/// </summary>
		private static readonly float StartDelay = 0.1f;
		/// <summary>
		/// Seconds between starting the background file downloads and showing the play button.
		/// </summary>
		private static readonly float PlayButtonDelay = 0.15f;
		#endregion

		#region Serialized Variables
		#pragma warning disable 0649
		[SerializeField]
		private GameObject titleObject;
		[SerializeField]
		private WorldMapMenu worldMapMenu;
		[SerializeField]
		private GameObject worldMapCanvas;
		[SerializeField]
		private GameObject worldUI;
		[SerializeField]
		private TitleTransition titleTransition;
		[SerializeField]
		private Button playButton;
		[SerializeField]
		private LoadingBar loadingBar;
		[SerializeField]
		private GameObject playButtonObject;
		[SerializeField]
		private GameObject fBButtonObject;
		[SerializeField]
		private GameObject fBHintButtonObject;
		[SerializeField]
		private GameObject connectText;
		[SerializeField]
		private GameObject playText;
		[SerializeField]
		private GameObject giftGO;
		[SerializeField]
		private RectTransform safeSpaceAdjuster;
		#pragma warning restore 0649
		#endregion

		#region Private Variables
		/// <summary>
		/// Set through TransferGameSceneLoadingTime. It is read one frame after PassObjects starts
		/// FinishInitialLoading, so it must be transferred by then to be reported.
		/// </summary>
		private double gameSceneLoadingTime;
		/// <summary>
		/// Null until LoadCurrentScene has picked the world; EnterWorldMap hands it to the title
		/// transition.
		/// </summary>
		private string currentWorldName;
		#endregion

		#region Properties
		private static AnalyticsDataDispatcher Analytics
		{
			get { return DataFramework.Instance.AnalyticsDataDispatcher; }
		}

		private static FBHandler FbHandler
		{
			get { return DataFramework.Instance.FBHandler; }
		}

		private static GameConfigBehaviour GameConfig
		{
			get { return DataFramework.Instance.GameConfig; }
		}

		private static UserDataBehaviour UserData
		{
			get { return DataFramework.Instance.UserData; }
		}

		private static AWSCognitoCredentials AwsCredentials
		{
			get { return DataFramework.Instance.AwsCredentials; }
		}
		#endregion

		#region Protected Properties
		protected static AssetBundleManager BundleManager
		{
			get { return DataFramework.Instance.AssetBundleManager; }
		}
		#endregion

		#region Private Properties
		private static PopupManager popupManager
		{
			get { return PopupManager.Instance; }
		}

		private static AutoPopupManager autoPopupManager
		{
			get { return PopupManager.Instance.AutoPopupManager; }
		}

		/// <summary>
		/// The flag lives in ButtonBlockManager, not in this component, so a block set here also
		/// reads as set for any other code checking ButtonBlockManager.ButtonsBlocked.
		/// </summary>
		private bool BlockButtons
		{
			get { return ButtonBlockManager.ButtonsBlocked; }
			set
			{
				if (value)
				{
					DataFramework.Instance.ButtonBlockManager.BlockButtons();
				}
				else
				{
					DataFramework.Instance.ButtonBlockManager.UnBlockButtons();
				}
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// The title object is hidden only in the transition's completion callback, so it stays on
		/// screen while the transition plays over the freshly activated world map canvas.
		/// </summary>
		private void EnterWorldMap()
		{
			BlockButtons = true;

			worldMapCanvas.SetActive(true);
			CommandQueue queue = new CommandQueue();

			queue.Enqueue(
				Commands.Do(() =>
				{
					titleTransition.PlayTitleTransition(currentWorldName, () => { titleObject.SetActive(false); });
				}));

			StartCoroutine(queue.WaitTillFinished());
		}
		#endregion

		#region MonoBehaviour Methods
		/// <summary>
		/// The Facebook, hint and play buttons start hidden; FinishInitialLoading reveals them once
		/// loading is done.
		/// </summary>
		private void Awake()
		{
			Assert.IsTrue(titleObject != null, "titleObject != null");
			Assert.IsTrue(worldMapMenu != null, "worldMapMenu != null");
			Assert.IsTrue(worldUI != null, "worldUI != null");
			Assert.IsTrue(loadingBar != null, "loadingBar != null");
			Assert.IsTrue(titleTransition != null, "titleTransition != null");
			Assert.IsTrue(worldMapCanvas != null, "worldMapCanvas != null");
			Assert.IsTrue(playButtonObject != null, "playButtonObject != null");
			Assert.IsTrue(fBButtonObject != null, "fBButtonObject != null");
			Assert.IsTrue(fBHintButtonObject != null, "fBHintButtonObject != null");
			Assert.IsTrue(connectText != null, "connectText != null");
			Assert.IsTrue(playText != null, "playText != null");
			Assert.IsTrue(giftGO != null, "giftGO != null");
			Assert.IsTrue(safeSpaceAdjuster != null, "safeSpaceAdjuster != null");

			fBButtonObject.SetActive(false);
			fBHintButtonObject.SetActive(false);
			playButtonObject.SetActive(false);
			DataFramework.Instance.GoogleBackButtonManager.RegisterListener(this, BackButtonListener.TitleScreen);
		}

		private void OnDestroy()
		{
			// The IsNull check keeps OnDestroy from touching DataFramework.Instance once the
			// framework is gone.
			if (!DataFramework.IsNull)
			{
				DataFramework.Instance.GoogleBackButtonManager.RemoveListener(BackButtonListener.TitleScreen);
			}
		}
		#endregion

		#region Coroutines
		/// <summary>
		/// Polls at each frame end until FB.IsInitialized, with no time limit, so the loading
		/// sequence waits as long as Facebook takes.
		/// </summary>
		private static IEnumerator WaitForFB()
		{
			while (!FB.IsInitialized)
			{
				yield return new WaitForEndOfFrame();
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Connected players see the play text; others see the connect text, the gift and the hint
		/// button.
		/// </summary>
		private void SetFBButtonState(bool isConnected)
		{
			connectText.SetActive(!isConnected);
			playText.SetActive(isConnected);
			giftGO.SetActive(!isConnected);
			fBHintButtonObject.SetActive(!isConnected);
		}
		#endregion

		#region Public Methods
		public void OnTitleButton()
		{
			if (BlockButtons)
			{
				return;
			}

			BlockButtons = true;

			EnterWorldMap();
		}

		public void OnFBButton()
		{
			if (BlockButtons)
			{
				return;
			}

			// Each login outcome decides the block: success keeps it set until the world map is
			// entered, while failure shows the no-internet popup and clears it. The third callback
			// only clears it.
			BlockButtons = true;

			if (!FB.IsLoggedIn)
			{
				FbHandler.Login(() => { StartCoroutine(EnterWorldMapDelayed()); },
					() =>
					{
						popupManager.ShowErrorPU(ErrorType.NoInternetConnection);
						BlockButtons = false;
					},
					() => { BlockButtons = false; });
			}
			else
			{
				EnterWorldMap();
			}
		}

		/// <summary>
		/// Unlike the other handlers, this one does not set the block itself; EnterWorldMap sets it
		/// when the popup's connect action runs.
		/// </summary>
		public void OnHFBHintButton()
		{
			if (BlockButtons)
			{
				return;
			}

			popupManager.ShowPU(PopupType.ConnectNow, data: new PopupConnectNowData
			{
				ConnectAction = EnterWorldMap
			});
		}
		#endregion

		#region Coroutines
		/// <summary>
		/// Waits at least one frame, then until no blocking user-data syncs remain, before entering
		/// the world map.
		/// </summary>
		private IEnumerator EnterWorldMapDelayed()
		{
			yield return null;

			while (UserData.BlockingSyncsInProgress > 0)
			{
				yield return null;
			}

			EnterWorldMap();
		}

		public void PassObjects(LoadingBar oldBar, GameObject transferObj)
		{
			transferObj.transform.SetParent(transform);

			loadingBar.gameObject.SetActive(true);
			// Keeping the larger fill stops the bar from jumping back, e.g. old bar 0.4 and this
			// bar 0.2 gives 0.4.
			loadingBar.FillAmount = Mathf.Max(oldBar.FillAmount, loadingBar.FillAmount);

			StartCoroutine(FinishInitialLoading());
		}

		private IEnumerator LoadCurrentScene()
		{
			var startTime = DateTime.UtcNow;

			// Clamps the reached world to the last configured one, e.g. MaxWorlds 5 and MaxWorld 7
			// gives index 4, while MaxWorld 2 stays 2.
			int currentWorldIndex = Math.Min(GameConfig.GameParameters.MaxWorlds - 1, UserData.Progress.MaxWorld);
			currentWorldName = GameConfig.Worlds[currentWorldIndex].worldName;
			BundleManager.LoadCityMap(currentWorldName);

			float startWidth = loadingBar.FillAmount;
			float lastWidth = 0;
			while (BundleManager.IsLoading)
			{
				// Maps bundle progress onto the bar space left after startWidth, minus a final 0.1
				// that FinishInitialLoading adds. For example, startWidth 0.3 at Progress 0.5
				// gives width 0.3 and fill 0.6; lastWidth keeps the fill from shrinking.
				float width = Mathf.Max(BundleManager.Progress * (1f - startWidth - 0.1f), lastWidth);
				lastWidth = width;
				loadingBar.FillAmount = startWidth + width;

				yield return Commands.WaitForFrames(1);
			}

			var endTime = DateTime.UtcNow;
			var worldSceneLoadingTime = (endTime - startTime).TotalSeconds;

			Analytics.FireSceneLoadingCompleted(new AnalyticsSceneLoadingData
				{
					LoadedInSeconds = worldSceneLoadingTime, LoadedSceneName = GameConfig.Worlds[currentWorldIndex].worldName
				},
				AnalyticsFireMode.Instant);

			var initialData = new AnalyticsInitialLoadData
			{
				GameLanguage = LocalizationManager.CurrentLanguage
			};

			// LimitAdTracking is only filled in when the dispatcher has a value; otherwise it
			// keeps its default.
			if (AnalyticsDataDispatcher.limitedAdTracking.HasValue)
			{
				initialData.LimitAdTracking = AnalyticsDataDispatcher.limitedAdTracking.Value;
			}

			// Gender and friend count are only sent once the Facebook profile has loaded.
			if (FbHandler.Me != null)
			{
				initialData.Gender = FbHandler.Me.Gender;
				initialData.NumFriendsPlaying = FbHandler.FriendsCount;
			}

			Analytics.FireInitialLoadCompleted(initialData, AnalyticsFireMode.Instant);
		}

		/// <summary>
		/// The order matters: the city map loads, then Facebook and syncs are awaited, then the bar
		/// fades. Only after that does FinishedStartup get set and the buttons appear.
		/// </summary>
		private IEnumerator FinishInitialLoading()
		{
			yield return null;

			Analytics.FireSceneLoadingCompleted(new AnalyticsSceneLoadingData
				{
					LoadedInSeconds = gameSceneLoadingTime,
					LoadedSceneName = "GameScene"
				},
				AnalyticsFireMode.Instant);

			yield return LoadCurrentScene();
			yield return null;

			yield return new WaitForSeconds(StartDelay);

			yield return WaitForFB();

			while (UserData.BlockingSyncsInProgress > 0)
			{
				yield return null;
			}

			// Fills the 0.1 that LoadCurrentScene held back, e.g. 0.9 becomes 1.0 before the fade.
			loadingBar.FillAmount += 0.1f;

			yield return loadingBar.FadeOut();

			UserData.FinishedStartup = true;

			fBButtonObject.SetActive(true);
			SetFBButtonState(FB.IsLoggedIn);

			BundleManager.StartDownloadingFiles();

			yield return new WaitForSeconds(PlayButtonDelay);

			// The play button appears only for players not logged in; logged-in players get the
			// Facebook button showing the play text instead.
			playButtonObject.SetActive(!FB.IsLoggedIn);
		}
		#endregion

		#region Public Methods
		public void TransferGameSceneLoadingTime(double timeSpan)
		{
			gameSceneLoadingTime = timeSpan;
		}

		private IEnumerator Start()
		{
			//delay to wait until CanvasScalerInitializer has finished
			yield return null;
			float dif = 1f - CanvasScalerInitializer.ScaleFactor;
			// A scale factor below 1 gives a positive difference, which sets the bottom offset to
			// 44 and keeps the x offset.
			if (dif > 0)
			{
				safeSpaceAdjuster.offsetMin = new Vector2(safeSpaceAdjuster.offsetMin.x, 44f);
			}
		}

		public GoogleBackButtonState OnGoogleBackButtonPressed()
		{
			// The press is claimed, and the quit prompt shown, only while this screen is active in
			// the hierarchy. Yes quits the application and no closes the popup.
			if (gameObject.activeInHierarchy)
			{
				popupManager.ShowPU(PopupType.YesNo, data: new YesNoData
				{
					locaIdHeader = "pu_quitGame_header",
					locaIdText = "pu_quitGame_text",
					locaIdOption1 = "button_yes",
					locaIdOption2 = "button_no",
					onOption1 = Application.Quit,
					onOption2 = () => { popupManager.ClosePU(); }
				});

				return GoogleBackButtonState.Claimed;
			}

			return GoogleBackButtonState.Dismissed;
		}
		#endregion
	}
}
