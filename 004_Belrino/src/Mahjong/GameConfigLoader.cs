/*
 * Fetches the remote game configuration through an AWS Lambda call once Cognito credentials are
 * ready, then hands each section to its owner. Asset sections (worlds, game parameters,
 * localization) carry an S3 link and are downloaded. Downloads that are ValidatableData go to a
 * temp file and report back through the static OnValidated event. When no entry is still pending,
 * the loader raises OnVerificationSucceeded or OnVerificationFailed, and each subscriber either
 * moves its temp file over the live file and reloads it, or deletes the temp file. JSON sections
 * are passed directly to each configuration's UpdateContent. Construction also clears cached files
 * whenever the app version changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using Amazon.CognitoIdentity;
using I2.Loc;
using Belrino.Extension;
using Belrino.Mahjong.AnalyticsDataDispatching;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;

namespace Belrino.Mahjong
{
    public class GameConfigLoader
    {
        public delegate void VerificationCallback();

        /// <summary>
        /// Static events that every ValidatableData of the current round subscribes to. A single
        /// outcome therefore applies or aborts all pending downloads together.
        /// </summary>
        public static event VerificationCallback OnVerificationSucceeded;
        public static event VerificationCallback OnVerificationFailed;

        public event EventHandler VersionCheckFinished;
        public event EventHandler ConfigurationValueChanged;
        public event EventHandler ServerConfigurationsLoaded;

        private const string LastSavedVersionPref = "Version";
        private GameParametersObject gameParameters;
        private Worlds worlds;
        private LocalizationObject localization;
        private AdsConfiguration adsConfiguration;
        private ExperimentConfiguration experimentConfiguration;
        private LocalNotificationConfiguration localNotificationConfiguration;
        private OffersConfiguration offersConfiguration;
        private TileSetEventConfiguration tileSetEventConfiguration;
        private BoardConfiguration boardConfiguration;
        private GameConfiguration gameConfiguration;

        /// <summary>
        /// Latest validation state of each ValidatableData downloaded in the current round. It is
        /// cleared at the start of each configuration result.
        /// </summary>
        private readonly Dictionary<ValidatableData, ValidationStates> neededValidations = new Dictionary<ValidatableData, ValidationStates>();

        private static AWSCognitoCredentials AwsCredentials
        {
            get { return DataFramework.Instance.AwsCredentials; }
        }

        private static AWSCognitoLambda Lambda
        {
            get { return DataFramework.Instance.AwsLambda; }
        }

        private bool gettingConfiguration;

        /// <summary>
        /// Setting this to false resets SecondsSinceLastUpdate to 0. Every Lambda outcome (result,
        /// error or exception) clears it, so the counter restarts whenever a request ends.
        /// </summary>
        public bool GettingConfiguration
        {
            get { return gettingConfiguration; }

            private set
            {
                gettingConfiguration = value;
                if (!value) SecondsSinceLastUpdate = 0;
            }
        }

        public bool IsVersionOutdated { get; private set; }

        public bool ServerConfigurationsReceived { get; private set; }

        public string UpdateLink { get; private set; }

        public Double SecondsSinceLastUpdate { get; set; }

        /// <summary>
        /// The cache check runs before any data is loaded. Unsubscribing before subscribing keeps
        /// exactly one OnCredentialsReady handler from this instance.
        /// </summary>
        public GameConfigLoader(GameParametersObject gameParameters, Worlds worlds, LocalizationObject localization,
            AdsConfiguration adsConfiguration, ExperimentConfiguration experimentConfiguration,
            LocalNotificationConfiguration localNotificationConfiguration,
            OffersConfiguration offersConfiguration, TileSetEventConfiguration tileSetEventConfiguration,
            BoardConfiguration boardConfiguration, GameConfiguration gameConfiguration)
        {
            this.gameParameters = gameParameters;
            this.worlds = worlds;
            this.localization = localization;
            this.adsConfiguration = adsConfiguration;
            this.experimentConfiguration = experimentConfiguration;
            this.localNotificationConfiguration = localNotificationConfiguration;
            this.offersConfiguration = offersConfiguration;
            this.boardConfiguration = boardConfiguration;
            this.tileSetEventConfiguration = tileSetEventConfiguration;
            this.gameConfiguration = gameConfiguration;

            CheckVersion();

            AwsCredentials.OnCredentialsReady -= OnCredentialsReady;
            AwsCredentials.OnCredentialsReady += OnCredentialsReady;
        }

        /// <summary>
        /// Timed offers are cleared before every fetch attempt, including attempts that return
        /// early below.
        /// </summary>
        private void ClearTempConfigurations()
        {
            offersConfiguration.ClearTimedOffers();
        }

        /// <summary>
        /// Returns without calling onFinishedHandler when credentials are not ready or a request is
        /// already in flight. The handler gets true only for a parsed result and false for an error
        /// or an exception.
        /// </summary>
        public void TryToGetConfiguration(Action<bool> onFinishedHandler = null)
        {
            ClearTempConfigurations();

            if (!AwsCredentials.CredentialsReady)
            {
                return;
            }

            if (GettingConfiguration)
            {
                return;
            }

            GettingConfiguration = true;
            // The in-flight flag is cleared before each outcome is handled, so a handler may
            // immediately start a new request. The exception path changes no version or
            // configuration state.
            Lambda.GetConfigurationAsync(result =>
                {
                    GettingConfiguration = false;
                    OnGetConfigurationResult(result);
                    if (onFinishedHandler != null) onFinishedHandler(true);
                },
                error =>
                {
                    GettingConfiguration = false;
                    OnGetConfigurationError(error);
                    if (onFinishedHandler != null) onFinishedHandler(false);
                },
                exception =>
                {
                    GettingConfiguration = false;
                    if (onFinishedHandler != null) onFinishedHandler(false);
                });
        }

        /// <summary>
        /// Compares the version saved in PlayerPrefs with the running app version. On a first run
        /// the saved value is empty, so it counts as a change and the cached files are deleted.
        /// </summary>
        private void CheckVersion()
        {
            string oldAppVersion = PlayerPrefs.GetString(LastSavedVersionPref);
            string newAppVersion = Application.version;
            if (oldAppVersion != newAppVersion) // version changed
            {
                Debug.Log("App updated from version " + oldAppVersion + " to " + newAppVersion + ". Clearing cached data.");
                gameParameters.DeleteCachedFile();
                worlds.DeleteCachedFile();
                localization.DeleteCachedFile();
                PlayerPrefs.SetString(LastSavedVersionPref, newAppVersion);

                // Upgrading from one of these exact versions also sets DirtyUpdateFlag on the user
                // data.
                if ( oldAppVersion == "1.0.0" ||
                    oldAppVersion == "1.1.0" || oldAppVersion == "1.2.0" || oldAppVersion == "1.3.0")
                {
                    DataFramework.Instance.UserData.DirtyUpdateFlag = true;
                }
            }
        }

        /// <summary>
        /// Records each report. Once no entry is Pending, the handler detaches itself and succeeds
        /// only if every entry is Valid. For example, worlds Valid plus game parameters Invalid
        /// raises OnVerificationFailed, so both downloads abort.
        /// </summary>
        private void OnValidated(ValidatableData data)
        {
            neededValidations[data] = data.ValidationState;
            if (neededValidations.Values.All(b => b != ValidationStates.Pending))
            {
                ValidatableData.OnValidated -= OnValidated;
                bool valid = neededValidations.Values.All(b => b == ValidationStates.Valid);
                if (valid)
                {
                    if (OnVerificationSucceeded != null) OnVerificationSucceeded();
                }
                else
                {
                    if (OnVerificationFailed != null) OnVerificationFailed();
                }
            }
        }

        /// <summary>
        /// One-shot handler: it unsubscribes first, so later credential notifications do not
        /// trigger another fetch from here.
        /// </summary>
        private void OnCredentialsReady(CognitoAWSCredentials newCredentials)
        {
            AwsCredentials.OnCredentialsReady -= OnCredentialsReady;
            TryToGetConfiguration();
        }

        /// <summary>
        /// Order matters. The previous round's data is detached from the static events before the
        /// dictionary is cleared, so stale objects are neither applied nor aborted. OnValidated is
        /// re-attached because it removes itself when a round completes. The configuration sections
        /// are handled before ServerConfigurationsLoaded fires, because HandleConfiguration is what
        /// subscribes each configuration to that event.
        /// </summary>
        private void OnGetConfigurationResult(JsonData result)
        {
            DataFramework.Instance.AnalyticsDataDispatcher.FireConfigurationReceived(AnalyticsFireMode.Instant);

            foreach (var previousData in neededValidations.Keys)
            {
                OnVerificationSucceeded -= previousData.ApplyChange;
                OnVerificationFailed -= previousData.AbortChange;
            }
            neededValidations.Clear();
            ValidatableData.OnValidated -= OnValidated;
            ValidatableData.OnValidated += OnValidated;

            // A missing key, an empty link or an invalid link skips that asset and leaves the
            // current data unchanged.
            HandleStorableData(result, worlds, "worlds");
            HandleStorableData(result, gameParameters, "gameParameters");
            HandleStorableData(result, localization, "localization");

            HandleConfiguration(result, adsConfiguration, "adsConfiguration");
            HandleConfiguration(result, experimentConfiguration, "experimentConfiguration");
            HandleConfiguration(result, localNotificationConfiguration, "localNotificationConfiguration");
            HandleConfiguration(result, offersConfiguration, "offersConfiguration");
            HandleConfiguration(result, boardConfiguration, "boardConfiguration");
            HandleConfiguration(result, tileSetEventConfiguration, "tileSetEventConfiguration");
            HandleConfiguration(result, gameConfiguration, "gameConfiguration");

            // A successful result always marks the version as current and clears UpdateLink.
            SetVersionCheckResult(true);
            FireConfigurationValueChanged(this, EventArgs.Empty);

            FireServerConfigurationsLoaded(this, EventArgs.Empty);
            ServerConfigurationsReceived = true;        // last one so that subscribers don't react too early
        }

        private void FireServerConfigurationsLoaded(object sender, EventArgs e)
        {
            if (ServerConfigurationsLoaded != null) ServerConfigurationsLoaded(sender, e);
        }

        /// <summary>
        /// An isValid of true sets IsVersionOutdated to false and UpdateLink to null; false stores
        /// the given link. VersionCheckFinished fires in both cases.
        /// </summary>
        private void SetVersionCheckResult(bool isValid, string updateLink = null)
        {
            IsVersionOutdated = !isValid;
            UpdateLink = updateLink;

            if (VersionCheckFinished != null) VersionCheckFinished(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only two error types are handled. A no-connection error is ignored, and an
        /// update-version error marks the version outdated, using the error's errorMessage as the
        /// update link. Any other error type changes nothing.
        /// </summary>
        private void OnGetConfigurationError(JsonData error)
        {
            string errorTypeString = error.GetStringValueOrDefault("errorType", String.Empty);

            if (errorTypeString.Equals("no Internet Connection Error")) return;

            if (errorTypeString.Equals("update Version Error"))
            {
                SetVersionCheckResult(false, error["errorMessage"].ToString()); // error.message
            }
        }

        /// <summary>
        /// Skips the section when the key is missing or null, when the link is empty, or when the
        /// link is invalid (the invalid case is logged). Only ValidatableData is entered into the
        /// validation round.
        /// </summary>
        private void HandleStorableData(JsonData result, StorableData storableData, string lambdaTag)
        {
            Assert.IsTrue(result != null, "result != null");
            if (!result.ContainsKey(lambdaTag) || result[lambdaTag] == null) return;

            var link = new S3LinkObject(result[lambdaTag].ToString());

            if (String.IsNullOrEmpty(link.Link)) return;
            if (!link.IsValid)
            {
                Logger.Log(Logger.LogCode.GameConfigLinkNotValid, "Link is not valid: " + link.Link, String.Empty);
                return;
            }

            // ValidatableData.DownloadChanges asserts that the link is valid, which the check
            // above already guarantees.
            storableData.DownloadChanges(link);

            var validatableData = storableData as ValidatableData;
            if (validatableData != null)
            {
                HandleValidatableData(validatableData);
            }
        }

        /// <summary>
        /// Repeated fetches re-run these subscriptions, so each handler is removed before it is
        /// added to avoid duplicates. The section is re-serialized to a JSON string, or passed as
        /// null when the key is missing or null.
        /// </summary>
        private void HandleConfiguration<ConfigurationWrapperType>(JsonData result,
            BaseConfiguration<ConfigurationWrapperType> configuration, string key) where ConfigurationWrapperType:class
        {
            Assert.IsTrue(result != null, "result != null");

            configuration.ConfigurationChanged -= FireConfigurationValueChanged;
            configuration.ConfigurationChanged += FireConfigurationValueChanged;

            ServerConfigurationsLoaded -= configuration.OnServerConfigrationsLoaded;
            ServerConfigurationsLoaded += configuration.OnServerConfigrationsLoaded;

            configuration.UpdateContent(result.ContainsKey(key) && result[key] != null ? result[key].ToJson() : null);
        }

        /// <summary>
        /// Add throws on a duplicate key. Clearing the dictionary at the start of each round keeps
        /// each object to one entry per round.
        /// </summary>
        private void HandleValidatableData(ValidatableData validatableData)
        {
            OnVerificationSucceeded -= validatableData.ApplyChange;
            OnVerificationSucceeded += validatableData.ApplyChange;
            OnVerificationFailed -= validatableData.AbortChange;
            OnVerificationFailed += validatableData.AbortChange;

            neededValidations.Add(validatableData, ValidationStates.Pending);
        }

        private void FireConfigurationValueChanged(object sender, EventArgs e)
        {
            if (ConfigurationValueChanged != null) ConfigurationValueChanged(sender, e);
        }
    }

    /// <summary>
    /// StorableData that downloads into a temp file and replaces the live file only after
    /// validation succeeds.
    /// </summary>
    [System.Serializable]
    public abstract class ValidatableData : StorableData
    {
        public delegate void ValidatedCallback(ValidatableData data);

        public static event ValidatedCallback OnValidated;

        public ValidationStates ValidationState { get; protected set; }

        /// <summary>
        /// FileName is replaced with "Temp_" + FileName inside Path. For example,
        /// ".../Worlds.unity3d" becomes ".../Temp_Worlds.unity3d". string.Replace replaces every
        /// occurrence.
        /// </summary>
        protected string TempPath
        {
            get { return Path.Replace(FileName, "Temp_" + FileName); }
        }

        /// <summary>
        /// Downloads new Bundle-AssetBundle to Temp-location and starts validation.  After validation is finished (asynchronously) the
        /// Temp-file is either applied or deleted depending on the result. 
        /// <para/>Do not run multiple downloads on same asset since there is only one Temp-file location.
        /// </summary>
        /// <param name="link"></param>
        public override void DownloadChanges(S3LinkObject link)
        {
            Assert.IsTrue(link.IsValid, "link.IsValid");

            s3.DownloadFile(link.BucketName, link.FileName, TempPath, OnDownloadSuccess, OnDownloadException);
        }

        /// <summary>
        /// The live file is deleted first because File.Move fails when the destination already
        /// exists. ChangeContent then reloads from the moved file.
        /// </summary>
        public void ApplyChange()
        {
            File.Delete(Path);
            File.Move(TempPath, Path);

            ChangeContent(Path);
        }

        public void AbortChange()
        {
            File.Delete(TempPath);              // to have a defined start-state in case of downloading the same file in a row.
        }

        /// <summary>
        /// Validation runs only while OnValidated has a subscriber, which the loader adds for each
        /// configuration result. With no subscriber, the temp file stays and nothing is applied or
        /// aborted.
        /// </summary>
        private void OnDownloadSuccess(string path)
        {
            if (OnValidated != null)
            {
                Validate();
                OnValidated(this);
            }
        }

        /// <summary>
        /// Gets called after new file got downloaded but before changing member variables.<para/>
        /// Sets to <see cref="ValidationState"/> depending on outcome.  
        /// </summary>
        protected abstract void Validate();
    }

    /// <summary>
    /// Game-wide numeric and link parameters, loaded from an encrypted asset bundle and validated
    /// before replacement.
    /// </summary>
    [System.Serializable]
    public class GameParametersObject : AssetBundleData<GameParametersObject>
    {
        [Serializable]
        public struct FTUEIndex
        {
            public WorldLevelIndex worldLevelIndex;
            public FTUEType ftue;
        }

        [Serializable]
        public struct LocalNotificationReminder
        {
            public WorldLevelIndex minLevel;//use this
            public float sendAfterHours;
            public string locTextMessageId;
            public string locTextTitleId;
            public string[] messageParameters;
        }

        
        [SerializeField]
        private uint baseScore = 60;
        [SerializeField]
        private string rateMeLinkIOS;
        [SerializeField]
        private string rateMeLinkAndroid;
        [SerializeField]
        private string peppyLinksIOS;
        [SerializeField]
        private string peppyLinkAndroid;
        [SerializeField]
        private WorldLevelIndex pushPermissionRequestLevel;
        [SerializeField]
        private int maxWorlds;

        public uint BaseScore
        {
            get { return baseScore; }
        }

        public int MaxWorlds
        {
            get { return maxWorlds; }
        }

        protected override string FileName
        {
            get { return "GameParameters.unity3d"; }
        }

        public string RateMeLink
        {
            get
            {
                return rateMeLinkAndroid;
            }
        }
        
        public string PeppyLink
        {
            get { return peppyLinkAndroid; }
        }

        public WorldLevelIndex PushPermissionRequestLevel
        {
            get { return pushPermissionRequestLevel; }
        }

        /// <summary>
        /// Returns early for itself or null. DeclaredOnly restricts the copy to fields of this
        /// class, so fields inherited from the base classes are left untouched.
        /// </summary>
        public void UpdateData(GameParametersObject other)
        {
            if (other == this || other == null) return;

            // Copies the instance fields declared in this class, including the private serialized
            // fields above.
            var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
            foreach (var otherField in other.GetType().GetFields(flags))
            {
                var field = GetType().GetField(otherField.Name, flags);
                field.SetValue(this, otherField.GetValue(other));
            }
        }

        public void Init(AWSCognitoS3 s3)
        {
            InitInternal(s3);
        }

        /// <summary>
        /// The first asset is copied into this instance before the bundle is unloaded, because
        /// Unload(true) also destroys assets loaded from it. A null bundle leaves the current
        /// values unchanged.
        /// </summary>
        protected override void ChangeContent(String path)
        {
            var assetBundle = LoadEncryptedAssetBundle(path);
            if (assetBundle != null)
            {
                var gameParameters = assetBundle.LoadFirstAsset<GameParametersObject>();

                UpdateData(gameParameters);
                assetBundle.Unload(true);
            }
        }

        /// <summary>
        /// Validation means copying the current values into a throwaway clone and then copying the
        /// temp object over it. Any exception marks the data Invalid. A null TempObj makes
        /// UpdateData return early, so the state is Valid. The temp bundle is unloaded on every
        /// path.
        /// </summary>
        protected override void Validate()
        {
            var currentClone = CreateInstance<GameParametersObject>();
            currentClone.UpdateData(this);
            try
            {
                currentClone.UpdateData(TempObj);
                ValidationState = ValidationStates.Valid;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                ValidationState = ValidationStates.Invalid;
            }
            finally
            {
                UnloadTempBundle();
            }
        }
    }

    /// <summary>
    /// Per-world level counts and gating data. The world count comes from
    /// GameParametersObject.MaxWorlds, not from the array length.
    /// </summary>
    [System.Serializable]
    public class Worlds : AssetBundleData<Worlds>
    {
        [System.Serializable]
        public class InternalWorldData // not using WorldData since that stores more state and is less readable.
        {
            public string worldName;
            public int levelCount;
            public int collectablesCount;
            public int landmarkCount;
            public int firstGatedLevelIndex;
            public int secondGatedLevelIndex;

            /// <summary>
            /// Always returns true. The world-name check is only an assertion.
            /// </summary>
            public bool Valid()
            {
                Assert.IsFalse(string.IsNullOrEmpty(worldName), "string.IsNullOrEmpty(worldName)");
                return true;
            }
        }

        /// <summary>
        /// Reads the parameters set in Init or ChangeContent. It fails with a null reference until
        /// they are set.
        /// </summary>
        public int Length { get { return gameParameters.MaxWorlds; } }

        [SerializeField]
        private InternalWorldData[] worlds;

        private GameParametersObject gameParameters;

        public InternalWorldData this[int worldIndex]
        {
            get { return worlds[worldIndex]; }
        }

        protected override string FileName
        {
            get { return "Worlds.unity3d"; }
        }

        /// <summary>
        /// FindIndex returns -1 for an unknown name. The assertion reports that case, but the
        /// method still returns -1.
        /// </summary>
        public int GetWorldIndex(string worldName)
        {
            var index = worlds.ToList().FindIndex(w => w.worldName == worldName);
            Assert.IsTrue(index >= 0 && index < worlds.Count(), "index >= 0 && index < worlds.Count");
            return index;
        }

        public int GetWorldIndex(WorldData worldData)
        {
            return GetWorldIndex(worldData.WorldName);
        }

        /// <summary>
        /// Sums level counts of the worlds before worldIndex, capped at Length. For example, with
        /// counts 20, 30 and 25 and MaxWorlds 3, world 2 gives 50, and GetAbsoluteLevelIndex for
        /// level 4 of world 2 gives 54.
        /// </summary>
        public int GetLevelsUntilWorld(int worldIndex)
        {
            var result = 0;
            for (int i = 0; i < Mathf.Min(worldIndex, Length); i++)
            {
                result += GetLevelCount(i);
            }
            return result;
        }

        public int GetAbsoluteLevelIndex(WorldLevelIndex index)
        {
            return GetLevelsUntilWorld(index.worldIndex) + index.levelIndex;
        }

        public int GetWorldCount()
        {
            return Length;
        }

        public int GetLevelCount(int worldIndex)
        {
            return worlds[worldIndex].levelCount;
        }

        public int GetCollectablesCount(int worldIndex)
        {
            return worlds[worldIndex].collectablesCount;
        }

        public int GetLandmarkCount(int worldIndex)
        {
            return worlds[worldIndex].landmarkCount;
        }

        public int FirstGatedLevelIndex(int worldIndex)
        {
            return worlds[worldIndex].firstGatedLevelIndex;
        }

        public int SecondGatedLevelIndex(int worldIndex)
        {
            return worlds[worldIndex].secondGatedLevelIndex;
        }

        /// <summary>
        /// Fails when MaxWorlds is 0. Otherwise each entry is checked in array order, and the first
        /// failure is logged with a 1-based world number.
        /// </summary>
        public bool Valid()
        {
            Assert.IsTrue(worlds != null, "worlds != null");

            if (Length == 0)
            {
                Logger.Log(Logger.LogCode.WorldsNotValid, "No worlds in GameConfig.", string.Empty);
                return false;
            }

            foreach (var internalWorldData in worlds)
            {
                if (!internalWorldData.Valid())
                {
                    Logger.Log(Logger.LogCode.WorldsNotValid,
                        "Invalid WorldData for world: " + (GetWorldIndex(internalWorldData.worldName) + 1), string.Empty);
                    return false;
                }
            }

            return true;
        }

        public void UpdateData(Worlds other)
        {
            if (other == this || other == null) return;
            worlds = other.worlds;
        }

        /// <summary>
        /// The parameters must be assigned before Valid, because Length reads MaxWorlds from them.
        /// </summary>
        public void Init(AWSCognitoS3 s3, GameParametersObject parameters)
        {
            gameParameters = parameters;
            Assert.IsTrue(Valid(), "Invalid Worlds!");
            
            InitInternal(s3);
        }

        /// <summary>
        /// The loaded asset gets the shared parameters before Valid reads Length. An invalid asset
        /// leaves the current worlds unchanged.
        /// </summary>
        protected override void ChangeContent(String path)
        {
            var assetBundle = LoadEncryptedAssetBundle(path);
            if (assetBundle != null)
            {
                var worlds = assetBundle.LoadFirstAsset<Worlds>();
                worlds.gameParameters = gameParameters;

                if (worlds.Valid()) UpdateData(worlds);

                assetBundle.Unload(true);
            }
        }

        protected override void Validate()
        {
            var currentClone = CreateInstance<Worlds>();
            currentClone.gameParameters = gameParameters;
            currentClone.UpdateData(this);
            try
            {
                currentClone.UpdateData(TempObj);
                // The clone shares the live gameParameters, so Length here comes from the live
                // parameters.
                ValidationState = currentClone.Valid() ? ValidationStates.Valid : ValidationStates.Invalid;
            }
            catch (Exception exception)
            {
                ValidationState = ValidationStates.Invalid;
                Debug.LogException(exception);
            }
            finally
            {
                UnloadTempBundle();
            }
        }
    }

    /// <summary>
    /// CSV localization. It is plain StorableData, so the loader does not enter it into the
    /// validation round.
    /// </summary>
    [System.Serializable]
    public class LocalizationObject : StorableData
    {
        protected override string FileName
        {
            get { return "Localization.csv"; }
        }

        public void Init(AWSCognitoS3 s3)
        {
            InitInternal(s3);
        }

        /// <summary>
        /// Replaces all localization of the first language source with the content of the given csv-file while the game is running.
        /// </summary>
        /// <param name="path"></param>
        protected override void ChangeContent(String path)
        {
            // Only the first language source is replaced, and at least one must be registered.
            List<LanguageSource> sources = LocalizationManager.Sources;
            Assert.IsFalse(sources.IsNullOrEmpty(), "sources.IsNullOrEmpty()");
            LanguageSource source = sources[0];
            source.Import_CSV(string.Empty, LocalizationReader.ReadCSVfile(path), eSpreadsheetUpdateMode.Replace, ','); // replace values instead of merging.
        }
    }
}
