using System;
using System.Collections.Generic;
using System.Linq;
using Amazon.CognitoIdentity;
using Belrino.Extension;
using LitJson;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	/// <summary>
	/// Owns the player's data: progress, consumables and settings are kept in PlayerPrefs, one
	/// key per tree holding the tree's flat "a.b.c" dictionary, and the non persistent state lives
	/// only for the session. Settings are loaded on first access, so other components may read
	/// them in their Awake; progress and consumables are sized from the Worlds configuration when
	/// first read. Changes are saved at the end of the frame and when focus is lost, and are
	/// uploaded to the server through AWSCognitoLambda.
	/// </summary>
	public class UserDataBehaviour : MonoBehaviour
	{
		#region delegate definitions
		public delegate void UserDataChangedEventHandler(Dictionary<string, string> changedValues);
		#endregion

		#region members
		private const string ProgressPrefsKey = "UserProgress";
		private const string ConsumablesPrefsKey = "UserConsumables";
		private const string SettingsPrefsKey = "UserSettings";
		private const string EventIdPrefsKey = "AnalyticsEventId";

		[SerializeField]
		private GameConfigBehaviour gameConfig;
		[SerializeField]
		private AWSCognitoLambda lambda;
		[SerializeField]
		private AWSCognitoCredentials awsCredentials;

		private UserProgress progress;
		private UserConsumables consumables;
		private UserSettings settings;
		private UserNonPersistent nonPersistent;

		private bool dirty;
		private bool finishedStartup;
		private bool syncPending;
		private SocialPlatformLoginChangedHelper socialPlatformLoginChangedHelper;
		#endregion

		#region events
		public event UserDataChangedEventHandler ProgressChanged;
		public event UserDataChangedEventHandler SettingsChanged;
		public event EventHandler ButterFlyEventChanged;
		public event EventHandler SyncSuccess;
		public event EventHandler<SocialAccountErrorEventArgs> SocialAccountErrorOccured;
		#endregion

		#region properties
		public UserProgress Progress
		{
			get
			{
				EnsureProgressLoaded();
				return progress;
			}
		}

		public UserConsumables Consumables
		{
			get
			{
				EnsureProgressLoaded();
				return consumables;
			}
		}

		public UserSettings Settings
		{
			get
			{
				if (settings == null)
				{
					settings = new UserSettings();
					Load(settings, SettingsPrefsKey);
					settings.Changed += s => OnTreeChanged(s, SettingsChanged);
				}

				return settings;
			}
		}

		public UserNonPersistent NonPersistent
		{
			get
			{
				if (nonPersistent == null)
				{
					nonPersistent = new UserNonPersistent();
				}

				return nonPersistent;
			}
		}

		/// <summary>
		/// Syncs started before the title screen finished; the title waits for them.
		/// </summary>
		public int BlockingSyncsInProgress { get; private set; }

		public bool FinishedStartup
		{
			set { finishedStartup = value; }
		}

		/// <summary>
		/// Set when the app was updated from a version that stored the tutorials as single flags:
		/// they are moved into the progress, which the next sync uploads.
		/// </summary>
		public bool DirtyUpdateFlag
		{
			set
			{
				if (value)
				{
					Settings.ConvertOldFTUESettings(Progress);
				}
			}
		}

		public SocialPlatformLoginChangedHelper SocialPlatformLoginChangedHelper
		{
			get
			{
				if (socialPlatformLoginChangedHelper == null)
				{
					socialPlatformLoginChangedHelper = new SocialPlatformLoginChangedHelper(this, lambda, OnSocialAccountError);
				}

				return socialPlatformLoginChangedHelper;
			}
		}
		#endregion

		#region public methods
		/// <summary>
		/// The social platform of the device: Play Games on Android, Game Center on iOS.
		/// </summary>
		public static ThirdPartyLoginTypes GetSocialPlatformType()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					return ThirdPartyLoginTypes.PlayService;
				case RuntimePlatform.IPhonePlayer:
					return ThirdPartyLoginTypes.GameCenter;
				default:
					return ThirdPartyLoginTypes.None;
			}
		}

		/// <summary>
		/// Numbers analytics events across sessions: returns the next id and stores the one after.
		/// </summary>
		public int GetAndIncreaseEventId()
		{
			int eventId = PlayerPrefs.GetInt(EventIdPrefsKey, 0);
			PlayerPrefs.SetInt(EventIdPrefsKey, eventId + 1);
			return eventId;
		}

		/// <summary>
		/// Sends the whole progress; the server answers with its merged copy, and for every value the
		/// larger of the local and the server one is kept.
		/// </summary>
		public void SyncProgress()
		{
			var dataObject = new JsonData();
			dataObject["progress"] = ToJsonData(Progress, key => true);

			bool blocking = !finishedStartup;
			if (blocking)
			{
				BlockingSyncsInProgress++;
			}

			AWSCognitoLambda.LambdaExceptionHandler onException = exception =>
			{
				EndSync(blocking);
				Logger.Log(Logger.LogCode.ProgressSyncError, "SyncUserProgress failed", exception.Message);
			};
			CallServer(() => lambda.SyncUserProgress(dataObject,
				result =>
				{
					EndSync(blocking);
					OnSyncProgressResult(result);
				},
				error =>
				{
					EndSync(blocking);
					OnSyncError(ThirdPartyLoginTypes.None, error);
				},
				onException), onException);
		}

		/// <summary>
		/// A call that cannot even be sent (e.g. without the function names of the server) fails
		/// as a sent one does, through its exception handler, and the caller goes on.
		/// </summary>
		private static void CallServer(Action call, AWSCognitoLambda.LambdaExceptionHandler onException)
		{
			try
			{
				call();
			}
			catch (Exception exception)
			{
				onException(exception);
			}
		}

		public void UploadProgressSpecific(int world, int level)
		{
			var levelSetting = Progress.Worlds[world].Levels[level];
			int absoluteLevelIndex = gameConfig.Worlds.GetAbsoluteLevelIndex(new WorldLevelIndex(world, level));
			UploadProgress(StartsWith(levelSetting.StringIdentifier), absoluteLevelIndex, levelSetting.MaxScore);
		}

		/// <summary>
		/// Without indices the whole collection of the world is sent.
		/// </summary>
		public void UploadCollectablesSpecific(int world, int[] idx = null)
		{
			var collection = Progress.Worlds[world].Collection;
			if (idx == null)
			{
				UploadProgress(StartsWith(collection.StringIdentifier), null, null);
			}
			else
			{
				var prefixes = idx.Select(i => collection.Collectables[i].StringIdentifier + Setting.SettingsDelimiter).ToList();
				UploadProgress(key => prefixes.Any(key.StartsWith), null, null);
			}
		}

		public void UploadTileSetsSpecific()
		{
			var tileSetEvent = StartsWith(Progress.TileSetEvent.StringIdentifier);
			UploadProgress(key => key == "ownedTileSets" || tileSetEvent(key), null, null);
		}

		public void UploadFTUESpecific()
		{
			UploadProgress(key => key == "playedFTUEs", null, null);
		}

		/// <summary>
		/// An empty name sends the stored profile name.
		/// </summary>
		public void SyncUserProfile(string name = "")
		{
			var profile = new UserProfile
			{
				profileName = string.IsNullOrEmpty(name) ? Settings.ProfileName : name,
				profilePictureSpriteId = Settings.ProfilePictureSpriteId,
				profileBorderSpriteId = Settings.ProfileBorderSpriteId,
				selectedTileSetId = Settings.SelectedTileSetId,
				goldenStarCount = Progress.StarCount(),
				blueStarCount = Progress.RedStarCount(Settings.CurrentTournament)
			};

			AWSCognitoLambda.LambdaExceptionHandler onException = exception => Logger.Log(Logger.LogCode.ProgressSyncError, "SyncUserProfile failed", exception.Message);
			CallServer(() => lambda.SyncUserProfile(profile, null,
				error => Logger.Log(Logger.LogCode.ProgressSyncError, "SyncUserProfile failed", error.ToJson()),
				onException), onException);
		}

		/// <summary>
		/// Starts the configured butterfly event unless the player is already in it.
		/// </summary>
		public void InitButterEvent()
		{
			var eventWrapper = gameConfig.TileSetEventConfiguration.EventWrapper;
			if (eventWrapper.eventID < 0 || Progress.TileSetEvent.ButterflyEventId == eventWrapper.eventID)
			{
				return;
			}

			Progress.TileSetEvent.ButterflyEventId = eventWrapper.eventID;
			Progress.TileSetEvent.ButterflyCount = 0;
			Settings.ResetButterflyLevel();
			Settings.ButterflyEventSecondsLeft = (float)eventWrapper.duration.GetTimeSpan().TotalSeconds;
			FireButterFlyEventChanged();
		}

		/// <summary>
		/// Ends the butterfly event for the player; the event id stays, so it does not start again. An event
		/// already ended changes nothing and is not announced again (ButterflyUI clears from its own handler).
		/// </summary>
		public void ClearButterflySettings()
		{
			bool changed = Progress.TileSetEvent.ButterflyCount != 0 || Settings.ButterflyEventSecondsLeft > 0f;
			Progress.TileSetEvent.ButterflyCount = 0;
			Settings.ButterflyEventSecondsLeft = 0f;
			Settings.ResetButterflyLevel();
			if (changed)
			{
				FireButterFlyEventChanged();
			}
		}

		/// <summary>
		/// Called when a new tournament starts: the red stars of the last one no longer count.
		/// </summary>
		public void WipeLeaderboardProgress()
		{
			foreach (var world in Progress.Worlds)
			{
				foreach (var level in world.Levels)
				{
					level.RedStarCount = 0;
				}
			}
		}

		/// <summary>
		/// Debug: makes (w, l) the furthest level, with every level and gate before it passed.
		/// </summary>
		public void UnlockAllLevelsUntil(int w, int l)
		{
			Progress.MaxWorld = w;
			Progress.MaxLevel = l;
			Progress.UnlockAllProgressBelowMaxLevel();
		}

		/// <summary>
		/// Debug: gives three stars to every level before (w, l).
		/// </summary>
		public void SetStarsUntil(int w, int l)
		{
			var until = new WorldLevelIndex(w, l);
			foreach (var world in Progress.Worlds)
			{
				foreach (var level in world.Levels)
				{
					if (new WorldLevelIndex(world.Index, level.Index) < until)
					{
						level.StarCount = 3;
						level.MaxScore = Math.Max(level.MaxScore, 1);
					}
				}
			}
		}

		/// <summary>
		/// Writes the changed trees to PlayerPrefs.
		/// </summary>
		public void Save()
		{
			if (settings != null)
			{
				Store(settings, SettingsPrefsKey);
			}

			if (progress != null)
			{
				Store(progress, ProgressPrefsKey);
				Store(consumables, ConsumablesPrefsKey);
			}

			PlayerPrefs.Save();
			dirty = false;
		}
		#endregion

		#region Unity methods
		private void Awake()
		{
			Assert.IsTrue(gameConfig != null, "gameConfig != null");
			Assert.IsTrue(lambda != null, "lambda != null");
			Assert.IsTrue(awsCredentials != null, "awsCredentials != null");
		}

		/// <summary>
		/// The timers replay the time the app was away once the configuration is there; the
		/// focus handler is added after the settings' own, so focus loss is saved with its time.
		/// </summary>
		private void Start()
		{
			Consumables.Init();
			Consumables.AddFocusEvent();
			Settings.Init();
			Settings.AddFocusEvent();
			gameConfig.FocusChanged += OnFocusChanged;
			awsCredentials.OnCredentialsReady += OnCredentialsReady;
			InitButterEvent();
		}

		/// <summary>
		/// Hands out the hearts whose respawn time has passed, and syncs once the credentials are
		/// ready.
		/// </summary>
		private void Update()
		{
			if (syncPending)
			{
				syncPending = false;
				SyncProgress();
			}

			var userConsumables = Consumables;
			while (!userConsumables.HasMaxHearts() && userConsumables.NextHeartInSeconds <= 0f)
			{
				userConsumables.Hearts++;
			}
		}

		private void LateUpdate()
		{
			if (dirty)
			{
				Save();
			}
		}

		private void OnApplicationQuit()
		{
			Save();
		}

		private void OnDestroy()
		{
			if (dirty)
			{
				Save();
			}
		}
		#endregion

		#region private methods
		private void EnsureProgressLoaded()
		{
			if (progress != null)
			{
				return;
			}

			progress = new UserProgress();
			consumables = new UserConsumables();

			// Sized before loading, so a new player has every world of the configuration.
			int worldCount = gameConfig.GameParameters.MaxWorlds;
			progress.Worlds.EnsureCount(worldCount);
			for (int w = 0; w < worldCount; w++)
			{
				progress.Worlds[w].Levels.EnsureCount(gameConfig.Worlds[w].levelCount);
				progress.Worlds[w].Landmarks.EnsureCount(gameConfig.Worlds[w].landmarkCount);
				progress.Worlds[w].Collection.Collectables.EnsureCount(gameConfig.Worlds[w].collectablesCount);
			}

			Load(progress, ProgressPrefsKey);
			Load(consumables, ConsumablesPrefsKey);

			for (int w = 0; w < progress.Worlds.Count; w++)
			{
				var world = progress.Worlds[w];
				world.UserProgress = progress;
				world.Collection.UserProgress = progress;
				foreach (var level in world.Levels)
				{
					level.UserProgress = progress;
					level.WorldSetting = world;
					level.WorldData = w < worldCount ? gameConfig.Worlds[w] : null;
				}
			}

			progress.Changed += s => OnTreeChanged(s, ProgressChanged);
			consumables.Changed += s => OnTreeChanged(s, ProgressChanged);
			progress.MaxLevelChanged += OnMaxLevelChanged;
		}

		private void Load(Setting tree, string prefsKey)
		{
			if (!PlayerPrefs.HasKey(prefsKey))
			{
				return;
			}

			try
			{
				tree.LoadFromDictionary(JsonMapper.ToObject<Dictionary<string, string>>(PlayerPrefs.GetString(prefsKey)));
			}
			catch (Exception exception)
			{
				Logger.Log(Logger.LogCode.SettingCannotBeLoaded, "Stored " + prefsKey + " cannot be read", exception.ToString());
			}
		}

		private static void Store(Setting tree, string prefsKey)
		{
			var dict = new Dictionary<string, string>();
			tree.SaveToDictionary(dict);
			PlayerPrefs.SetString(prefsKey, JsonMapper.ToJson(dict));
		}

		private void OnTreeChanged(Setting changed, UserDataChangedEventHandler handler)
		{
			dirty = true;
			if (handler != null)
			{
				var changedValues = new Dictionary<string, string>();
				changed.SaveToDictionary(changedValues);
				handler(changedValues);
			}
		}

		/// <summary>
		/// Push notifications may be asked for once the player reaches the configured level.
		/// </summary>
		private void OnMaxLevelChanged(Setting setting)
		{
			if (!Settings.PushPermissionLevelReached && Progress.Max >= gameConfig.GameParameters.PushPermissionRequestLevel)
			{
				Settings.PushPermissionLevelReached = true;
			}
		}

		private void OnFocusChanged(object sender, FocusEventArgs e)
		{
			if (!e.focus)
			{
				Save();
			}
		}

		private void OnCredentialsReady(CognitoAWSCredentials credentials)
		{
			awsCredentials.OnCredentialsReady -= OnCredentialsReady;
			syncPending = true;
		}

		private void EndSync(bool blocking)
		{
			if (blocking)
			{
				BlockingSyncsInProgress--;
			}
		}

		private void OnSyncProgressResult(JsonData result)
		{
			try
			{
				if (result.IsObject && result.ContainsKey("progress") && result["progress"] != null)
				{
					var serverProgress = JsonMapper.ToObject<Dictionary<string, string>>(result["progress"].ToJson());
					Progress.LoadFromDictionary(serverProgress, true);
				}
			}
			catch (Exception exception)
			{
				Logger.Log(Logger.LogCode.ProgressFromServerInvalid, "Progress from server cannot be merged", exception.ToString());
				return;
			}

			Settings.ProgressSyncDate = DateTime.UtcNow.ToString(DataFramework.DateTimeFormat);
			if (SyncSuccess != null)
			{
				SyncSuccess(this, EventArgs.Empty);
			}
		}

		private void OnSyncError(ThirdPartyLoginTypes loginType, JsonData error)
		{
			Logger.Log(Logger.LogCode.ProgressSyncError, "Sync failed", error.ToJson());

			var errorArgs = new SocialAccountErrorEventArgs
			{
				ThirdPartyLoginType = loginType,
				ErrorType = error.GetStringValueOrDefault("errorType", string.Empty),
				ErrorMessage = error.GetStringValueOrDefault("errorMessage", string.Empty)
			};
			OnSocialAccountError(errorArgs);
		}

		public void OnSocialAccountError(SocialAccountErrorEventArgs errorArgs)
		{
			if (SocialAccountErrorOccured != null)
			{
				SocialAccountErrorOccured(this, errorArgs);
			}
		}

		private void UploadProgress(Func<string, bool> keyFilter, int? absoluteLevelIndex, int? score)
		{
			AWSCognitoLambda.LambdaExceptionHandler onException = exception => Logger.Log(Logger.LogCode.ProgressSyncError, "UpdateUserProgress failed", exception.Message);
			CallServer(() => lambda.UpdateUserProgress(ToJsonData(Progress, keyFilter), absoluteLevelIndex, score, null,
				error => Logger.Log(Logger.LogCode.ProgressSyncError, "UpdateUserProgress failed", error.ToJson()),
				onException), onException);
		}

		private static Func<string, bool> StartsWith(string identifier)
		{
			return key => key.StartsWith(identifier + Setting.SettingsDelimiter, StringComparison.Ordinal);
		}

		private static JsonData ToJsonData(Setting tree, Func<string, bool> keyFilter)
		{
			var dict = new Dictionary<string, string>();
			tree.SaveToDictionary(dict);
			var data = new JsonData();
			data.SetJsonType(JsonType.Object);
			foreach (var entry in dict.Where(e => keyFilter(e.Key)))
			{
				data[entry.Key] = entry.Value;
			}

			return data;
		}

		private void FireButterFlyEventChanged()
		{
			if (ButterFlyEventChanged != null)
			{
				ButterFlyEventChanged(this, EventArgs.Empty);
			}
		}
		#endregion
	}
}
