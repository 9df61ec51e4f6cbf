/*
 * Owns the game's configuration objects and restores them at startup. Awake wires up the
 * serialized assets and builds each configuration. It restores the main game configuration from
 * prefs, or from the base config when it cannot be loaded from prefs or the app version changed.
 * The other configurations are restored only when the version is unchanged. Start then hands all
 * of them to a single GameConfigLoader. Regaining focus triggers a remote refresh through that
 * loader, rate-limited by time accumulated in Update, and raises FocusChanged.
 */
namespace Belrino.Mahjong
{
	using System.Collections.Generic;

	using LNS;

	using UnityEngine;
	using UnityEngine.Assertions;

	public class GameConfigBehaviour : MonoBehaviour
	{
		#region fields

		/// <summary>
		/// Static and global: while true, regaining focus never starts a configuration fetch,
		/// whatever the elapsed time.
		/// </summary>
		public static bool BlockConfigReload;

		/// <summary>
		/// Compared with the loader's accumulated SecondsSinceLastUpdate; a focus gain at 3 seconds
		/// does nothing, one at 6 seconds fetches.
		/// </summary>
		private const float MinSecondsBetweenUpdates = 5.0f;

		[SerializeField]
		private AWSCognitoCredentials awsCredentials = null;
		[SerializeField]
		private AWSCognitoLambda lambda = null;
		[SerializeField]
		private GameParametersObject gameParameters = null;
		[SerializeField]
		private Worlds worlds = null;
		[SerializeField]
		private LocalizationObject localization = null;
		[SerializeField]
		private UserDataBehaviour userData = null;
		[SerializeField]
		private AWSCognitoS3 s3 = null;
		[SerializeField]
		private LocalNotificationHandler localNotificationHandler = null;

		private AdsConfiguration adsConfiguration;
		private ExperimentConfiguration experimentConfiguration;
		private LocalNotificationConfiguration localNotificationConfiguration;
		private OffersConfiguration offersConfiguration;
		private TileSetEventConfiguration tileSetEventConfiguration;
		private BoardConfiguration boardConfiguration;
		private GameConfiguration gameConfiguration;

		public event FocusEventhandler FocusChanged;

		#endregion
		#region properties

		public GameParametersObject GameParameters { get { return gameParameters; } }
		public Worlds Worlds { get { return worlds; } }
		public AdsConfiguration AdsConfiguration { get { return adsConfiguration; } }
		public TileSetEventConfiguration TileSetEventConfiguration { get { return tileSetEventConfiguration; } }
		public ExperimentConfiguration ExperimentConfiguration { get { return experimentConfiguration; } }
		public LocalNotificationConfiguration LocalNotificationConfiguration { get { return localNotificationConfiguration; } }
		public OffersConfiguration OffersConfiguration { get { return offersConfiguration; } }
		public BoardConfiguration BoardConfiguration { get { return boardConfiguration; } }

		/// <summary>
		/// Products, UI and Goods read through this wrapper on each access, so they follow whatever
		/// configuration the wrapper currently holds.
		/// </summary>
		public GameConfiguration.GameConfigurationWrapper GameConfiguration { get { return gameConfiguration.Configuration; } }
		public List<GameConfiguration.Product> Products { get { return GameConfiguration.products; } }
		public GameConfiguration.UI UI { get { return GameConfiguration.ui; } }
		public GameConfiguration.Goods Goods { get { return GameConfiguration.goods; } }

		/// <summary>
		/// Maps each power-up type to its cap in ui.consumablesCaps; any other value is logged and
		/// yields a cap of 0.
		/// </summary>
		public int GetAmountCapForPowerUp(SpecialType type)
		{
			switch (type)
			{
				case SpecialType.Bomb:
					return GameConfiguration.ui.consumablesCaps.powerUpBomb;
				case SpecialType.Hint:
					return GameConfiguration.ui.consumablesCaps.powerUpHint;
				case SpecialType.Shuffle:
					return GameConfiguration.ui.consumablesCaps.powerUpShuffle;
				case SpecialType.Time:
					return GameConfiguration.ui.consumablesCaps.powerUpTime;
			}

			Logger.Log(Logger.LogCode.ConsumableTypeUnknown, "Unknown special cap requested", type.ToString());

			return 0;
		}

		/// <summary>
		/// Same lookup for boosts; unlisted boost types are logged and capped at 0.
		/// </summary>
		public int GetAmountCapForBoost(BoostTypes type)
		{
			switch (type)
			{
				case BoostTypes.HighlightPlayableTiles:
					return GameConfiguration.ui.consumablesCaps.boostHighlight;

				case BoostTypes.TwoAdditionalBombs:
					return GameConfiguration.ui.consumablesCaps.boostBombs;

				case BoostTypes.ScoreMultiplier:
					return GameConfiguration.ui.consumablesCaps.boostScore;
			}

			Logger.Log(Logger.LogCode.ConsumableTypeUnknown, "Unknown special cap requested", type.ToString());

			return 0;
		}

		public GameConfigLoader ConfigLoader { get; private set; }

		#endregion

		#region Unity methods

		private void Awake()
		{
			Assert.IsTrue(awsCredentials != null, "awsCredentials != null");
			Assert.IsTrue(lambda != null, "lambda != null");
			Assert.IsTrue(gameParameters != null, "gameParameters != null");
			Assert.IsTrue(worlds != null, "worlds != null");
			Assert.IsTrue(localization != null, "localization != null");
			Assert.IsTrue(s3 != null, "s3 != null");

			// Order matters: gameParameters is initialised before worlds because worlds.Init
			// receives it.
			gameParameters.Init(s3);
			worlds.Init(s3, gameParameters);
			localization.Init(s3);

			adsConfiguration = new AdsConfiguration();
			experimentConfiguration = new ExperimentConfiguration();

			Assert.IsTrue(localNotificationHandler != null, "localNotificationHandler != null");
			localNotificationConfiguration = new LocalNotificationConfiguration(localNotificationHandler);
			offersConfiguration = new OffersConfiguration();
			tileSetEventConfiguration = new TileSetEventConfiguration();
			boardConfiguration = new BoardConfiguration();
			gameConfiguration = new GameConfiguration();

			// A missing prefs key reads as the default passed here, so a build whose version
			// differs from the last stored one discards cached state from older builds.
			var versionChanged = Application.version != PlayerPrefs.GetString("gameVersion", string.Empty);
            
            // Both conditions must hold to reuse the cached game configuration; otherwise the
            // bundled base config is loaded.
            if (gameConfiguration.CanLoadFromPrefs && !versionChanged)
            {
                gameConfiguration.LoadFromPrefs();
            }
            else
            {
                gameConfiguration.LoadBaseConfig();
            }

			// When the version changed, these configurations keep the state they were constructed
			// with instead of cached values.
			if (!versionChanged)
			{
				localNotificationConfiguration.LoadFromPrefs();
				offersConfiguration.LoadFromPrefs();
				tileSetEventConfiguration.LoadFromPrefs();
				boardConfiguration.LoadFromPrefs();
                boardConfiguration.LoadFromPrefs();
                adsConfiguration.LoadFromPrefs();
                
				// Experiment settings are restored only once an auto-login has been attempted
				// according to the user settings.
				if (userData.Settings.AutoLoginTried)
				{
					experimentConfiguration.LoadFromPrefs();
				}
			}

			// Written after the comparison above, so the next launch compares against this build's
			// version.
			PlayerPrefs.SetString("gameVersion", Application.version);
            Amazon.UnityInitializer.AttachToGameObject(gameObject);
		}

		private void Start()
        {
			// Built in Start rather than Awake; until then ConfigLoader is null, which
			// OnApplicationFocus checks for.
			ConfigLoader = new GameConfigLoader(
				gameParameters,
				worlds,
				localization,
				adsConfiguration,
				experimentConfiguration,
				localNotificationConfiguration,
				offersConfiguration,
				tileSetEventConfiguration,
				boardConfiguration,
				gameConfiguration);
		}

        private void OnApplicationFocus(bool focus)
		{
			if (focus)
			{
				// Needs a loader, no global block, and more than MinSecondsBetweenUpdates
				// accumulated; the null argument is passed straight through to
				// TryToGetConfiguration.
				if (ConfigLoader != null && !BlockConfigReload && ConfigLoader.SecondsSinceLastUpdate > MinSecondsBetweenUpdates)
				{
					ConfigLoader.TryToGetConfiguration(null);
				}
			}

			// Raised on both focus gain and loss, whether or not a reload was started.
			if (FocusChanged != null)
			{
				FocusChanged.Invoke(this, new FocusEventArgs { focus = focus });
			}
		}
		
		private void Update()
		{
			// Adds each frame's scaled delta time to the loader's counter, which the focus check
			// reads.
			ConfigLoader.SecondsSinceLastUpdate += Time.deltaTime;
		}

		#endregion

		public void ClearTimedOffer()
		{
			offersConfiguration.ClearTimedOffers();
		}
	}
}
