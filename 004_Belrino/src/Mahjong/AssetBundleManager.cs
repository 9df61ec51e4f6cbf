/*
 * Downloads, caches and loads a game world's asset bundles from S3, and exposes the loaded world
 * data, the world assets and the current city map or board background. Callers start a load with
 * LoadCityMap, LoadGameView or LoadButterflyLevel. Each starts a coroutine that waits while
 * IsLoading is set, so loads run one after another, and then resolves each bundle through
 * LoadAssetBundle. LoadAssetBundle prefers a copy in persistent storage, then an included
 * StreamingAssets copy, and otherwise downloads the file. Predownloading of upcoming worlds needs
 * Cognito credentials, so StartDownloadingFiles defers until OnCredentialsReady builds the S3
 * client. TryToDeleteOldFiles removes stale cached versions once per instance, before the first
 * load or download.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using CommandLibrary;
using LitJson;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Belrino.Mahjong
{
    public class AssetBundleManager : MonoBehaviour
    {
        public delegate void CurrentWorldAssetsChangedEventHandler();

        private const string WorldDataAssetName = "worlddata";
        private const string WorldAssetName = "worldassets";

        private const string CityMapAssetName = "levels";
        private const string GameViewAssetName = "gamebackground";
        /// <summary>
        /// With a limit of one, DownloadHashedKeysAsync fetches the queued files strictly one after
        /// another.
        /// </summary>
        private const int MaxConcurrentDownloads = 1;
        /// <summary>
        /// How many worlds beyond the highest unlocked one are fetched on devices that allow
        /// predownloading; see GetHashedKeysToDownload.
        /// </summary>
        private const int WorldsToPredownload = 2;

        [SerializeField]
        private AWSCognitoCredentials awsCredentials;

        [SerializeField]
        private CredentialsObject credentialsObject;

        [SerializeField]
        private GameConfigBehaviour gameConfig;

        [SerializeField]
        private UserDataBehaviour userData;

        /// <summary>
        /// Set to false when a butterfly level load begins, and set to true only when a level clone
        /// was produced; a failed bundle load leaves it false.
        /// </summary>
        public bool ButterflyLevelLoaded { get; private set; }

        [SerializeField]
        private bool editorMockMode = false;

        /// <summary>
        /// Guards every load coroutine: each one waits while this is true and then sets it for its
        /// own duration, so only one load touches the current-world state at a time.
        /// </summary>
        public bool IsLoading { get; private set; }

        /// <summary>
        /// Runs from 0 to 1 during LoadWorld and rises by one half per bundle, since two bundles
        /// are loaded; it is also forced to 1 when a load fails.
        /// </summary>
        public float Progress { get; private set; }

        // ReSharper disable once SuspiciousTypeConversion.Global
        public AssetBundle CurrentWorldAssetBundle { get; private set; }

        /// <summary>
        /// Name of the world whose bundles are held; LoadWorld and LoadButterflyLevel compare
        /// against it to skip reloading the same world.
        /// </summary>
        public string CurrentWorldName { get; private set; }

        public LevelData ButterflyLevel { get; set; }

        /// <summary>
        /// Tells whether the city map or the game view asset is the one currently held from the
        /// World bundle.
        /// </summary>
        public AssetBundleWorldUseType CurrentWorldUseType { get; private set; }

        public WorldData CurrentWorldData { get; private set; }

        // ReSharper disable once SuspiciousTypeConversion.Global
        public WorldAssets CurrentWorldAssets { get; private set; }

        /// <summary>
        /// At most one of CurrentCityMap and CurrentBoardBG is non-null, because ChangeWorldIntern
        /// sets one and clears the other.
        /// </summary>
        public GameObject CurrentCityMap { get; private set; }

        public GameObject CurrentBoardBG { get; private set; }

        /// <summary>
        /// Parsed in Awake from a JSON text asset in Resources; it supplies every hashed key, tells
        /// which keys ship in StreamingAssets, and gives the remote prefix used for S3 object keys.
        /// </summary>
        private AssetBundleConfiguration standardConfiguration;

        /// <summary>
        /// Stays null until Cognito credentials arrive; until then every download request ends at
        /// once and reports no success.
        /// </summary>
        private AmazonS3Client client;

        /// <summary>
        /// True when the device is on a local-area (WiFi or cable) connection at the start of a
        /// world load, or after the player agreed to download through askForDownloadFunc.
        /// </summary>
        private bool downloadIsAllowedForCurrentLoad;

        /// <summary>
        /// Records a StartDownloadingFiles request made before credentials were ready, so that
        /// OnCredentialsReady can start the download later.
        /// </summary>
        private bool shouldStartDownload;

        private bool isDownloading;

        /// <summary>
        /// Makes TryToDeleteOldFiles run its cleanup only once, unless that cleanup threw.
        /// </summary>
        private bool deletionCalled;

        /// <summary>
        /// Counts finished files, successful or not; when it reaches filesToDownload, the
        /// background download ends.
        /// </summary>
        private int filesDownloaded;

        /// <summary>
        /// Number of downloads currently running; it is compared against MaxConcurrentDownloads.
        /// </summary>
        private int filesInDownload;

        private int filesToDownload;

        /// <summary>
        /// Raised after a new world has loaded but before the previous world's bundle is unloaded,
        /// so listeners can drop references to the old assets while those assets still exist.
        /// </summary>
        public event CurrentWorldAssetsChangedEventHandler CurrentWorldAssetsChanged;

        /// <summary>
        /// Waits at least one frame, keeps waiting while a load runs, and then waits one more frame
        /// before finishing.
        /// </summary>
        public IEnumerator<CommandDelegate> WaitUntilLoaded()
        {
            do
            {
                yield return Commands.WaitForFrames(1);
            } while (IsLoading);

            yield return Commands.WaitForFrames(1);
        }

        /// <summary>
        /// Predownloads upcoming worlds in the background; if the S3 client can't be built yet, the
        /// request is remembered and started from OnCredentialsReady.
        /// </summary>
        public void StartDownloadingFiles()
        {
            if (awsCredentials.CredentialsReady)
            {
                TryToDeleteOldFiles();
                StartDownload();
            }
            else
            {
                shouldStartDownload = true;
            }
        }

        /// <summary>
        /// Clones one level for the butterfly mode; the previous clone is destroyed first, because
        /// each call creates a new instance.
        /// </summary>
        public void LoadButterflyLevel(string worldName, int levelIndex)
        {
            if (ButterflyLevel != null)
            {
                Destroy(ButterflyLevel);
            }

            TryToDeleteOldFiles();

            StartCoroutine(LoadButterflyLevelAsync(worldName, levelIndex));
        }

        private IEnumerator LoadButterflyLevelAsync(string worldName, int levelIndex)
        {
            while (IsLoading)
            {
                yield return null;
            }

            Assert.IsFalse(IsLoading, "IsLoading");

            ButterflyLevelLoaded = false;
            IsLoading = true;

            if (CurrentWorldName == worldName)
            {
                // If the world didn't change, clone the level from the already loaded world data.
                ButterflyLevel = Instantiate(CurrentWorldData.Levels[levelIndex]);
            }
            else
            {
                // Load the world data asset bundle.
                IEnumerator assetBundleRequest = LoadAssetBundle(AssetBundleType.WorldData, worldName, null);
                // Because the call above passes no askForDownloadFunc, LoadAssetBundle treats the
                // download as allowed even without WiFi.
                yield return assetBundleRequest;
                // Unity runs the nested coroutine to its end, after which its Current holds the
                // last value it yielded: the bundle, or null when no local copy exists and the
                // download failed.
                AssetBundle assetBundle = assetBundleRequest.Current as AssetBundle;
                if (assetBundle == null)
                {
                    IsLoading = false;
                    // ButterflyLevelLoaded stays false here, so callers can tell this failure
                    // apart from success.
                    yield break;
                }

                // Load the world data asset.
                IEnumerator assetRequest = LoadAsset(assetBundle, AssetBundleType.WorldData);
                yield return assetRequest;
                object asset = assetRequest.Current;

                // Clone the requested level and assign it to the creation targets.
                ButterflyLevel = Instantiate((asset as WorldData).Levels[levelIndex]);
                // The clone is a separate object, so the bundle and the WorldData loaded from it
                // can be unloaded with Unload(true) below without destroying ButterflyLevel.
                Assert.IsTrue(ButterflyLevel != null, "ButterflyLevel != null");

                // Unload the asset bundle and all assets loaded from it.
                assetBundle.Unload(true);
            }

            IsLoading = false;
            ButterflyLevelLoaded = true;
        }

        /// <summary>
        /// Shows the world's city map. askForDownloadFunc is consulted only when a bundle must be
        /// downloaded without a LAN connection, and failedCallback runs if either bundle can't be
        /// loaded.
        /// </summary>
        public void LoadCityMap(string worldName, Func<IEnumerator> askForDownloadFunc = null, Action failedCallback = null)
        {
            TryToDeleteOldFiles();
            StartCoroutine(LoadWorld(worldName, AssetBundleWorldUseType.CityMap, askForDownloadFunc, failedCallback));
        }

        /// <summary>
        /// Works like LoadCityMap, but selects the board background asset for the game view.
        /// </summary>
        public void LoadGameView(string worldName, Func<IEnumerator> askForDownloadFunc = null, Action failedCallback = null)
        {
            TryToDeleteOldFiles();
            StartCoroutine(LoadWorld(worldName, AssetBundleWorldUseType.GameView, askForDownloadFunc, failedCallback));
        }

        private IEnumerator LoadWorld(string worldName, AssetBundleWorldUseType useType, Func<IEnumerator> askForDownloadFunc = null, Action failedCallback = null)
        {
            while (IsLoading)
            {
                yield return null;
            }

            Assert.IsFalse(IsLoading, "IsLoading");

            // Decided once per load: on a LAN connection, downloads go ahead without asking;
            // otherwise LoadAssetBundle asks through askForDownloadFunc when one was given.
            downloadIsAllowedForCurrentLoad = Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
            IsLoading = true;
            Progress = 0f;

            LogCall(worldName, useType);
            // A different world reloads both bundles. The same world with another use type only
            // swaps the use-type asset. The same world and use type do nothing beyond toggling
            // IsLoading.
            if (!string.Equals(CurrentWorldName, worldName))
            {
                // Cleared first, so that a load aborted partway leaves no world marked as current
                // and the next call with this name loads it again.
                CurrentWorldName = string.Empty;

                // Save the old asset bundle to unload it after the new stuff is loaded.
                AssetBundle oldWorldAssetBundle = CurrentWorldAssetBundle;
                // Cleared until the new World bundle is assigned; on failure, no bundle is current
                // once the old one is unloaded.
                CurrentWorldAssetBundle = null;

                // WorldData loads first, so that CurrentWorldData is already set when the World
                // branch asserts it.
                AssetBundleType[] types = { AssetBundleType.WorldData, AssetBundleType.World };
                foreach (AssetBundleType type in types)
                {
                    // Load the asset bundle.
                    IEnumerator assetBundleRequest = LoadAssetBundle(type, worldName, askForDownloadFunc);
                    yield return assetBundleRequest;
                    AssetBundle assetBundle = assetBundleRequest.Current as AssetBundle;
                    // A missing bundle of either type aborts the whole load: the old bundle is
                    // unloaded, Progress is forced to 1 and failedCallback runs.
                    if (assetBundle == null)
                    {
                        if (oldWorldAssetBundle != null)
                        {
                            oldWorldAssetBundle.Unload(true);
                        }

                        Progress = 1f;
                        IsLoading = false;

                        if (failedCallback != null)
                        {
                            failedCallback();
                        }

                        yield break;
                    }

                    // Load the asset.
                    IEnumerator assetRequest = LoadAsset(assetBundle, type);
                    yield return assetRequest;
                    object asset = assetRequest.Current;

                    switch (type)
                    {
                        case AssetBundleType.WorldData:
                            CurrentWorldData = asset as WorldData;
                            Assert.IsTrue(CurrentWorldData != null, "CurrentWorldData != null");
                            // Unload(false) frees the bundle but keeps the WorldData object that
                            // was already loaded from it.
                            assetBundle.Unload(false);
                            break;
                        case AssetBundleType.World:
                            // The World bundle stays loaded, because ChangeWorldIntern and later
                            // use-type switches load the city map or the board background from it.
                            CurrentWorldAssetBundle = assetBundle;
                            CurrentWorldAssets = asset as WorldAssets;
                            Assert.IsTrue(CurrentWorldData != null, "CurrentWorldData != null");
                            yield return ChangeWorldIntern(useType);
                            break;
                    }

                    // With two types, Progress goes 0, then 0.5, then 1.0.
                    Progress += 1f / types.Length;
                }

                // Set only after both bundles and the use-type asset have loaded.
                CurrentWorldName = worldName;

                // Fire a message before the old asset bundle is unloaded.
                if (CurrentWorldAssetsChanged != null)
                {
                    CurrentWorldAssetsChanged();
                }

                // Unload the old asset bundle if there is one.
                if (oldWorldAssetBundle != null)
                {
                    // Unload the asset bundle and all assets loaded by it.
                    oldWorldAssetBundle.Unload(true);
                }
            }
            else if (CurrentWorldUseType != useType)
            {
                // Same world with another use type: only the city map or board background asset is
                // swapped.
                yield return ChangeWorldIntern(useType);
            }

            IsLoading = false;
        }

        /// <summary>
        /// Loads the city map or the board background from CurrentWorldAssetBundle and keeps only
        /// that one. Clearing the other reference lets Resources.UnloadUnusedAssets release it, and
        /// CurrentWorldUseType is set last, once the new asset is in place.
        /// </summary>
        private IEnumerator ChangeWorldIntern(AssetBundleWorldUseType useType)
        {
            IEnumerator assetRequest = LoadAsset(CurrentWorldAssetBundle, useType);
            yield return assetRequest;
            object asset = assetRequest.Current;

            if (useType == AssetBundleWorldUseType.CityMap)
            {
                CurrentCityMap = asset as GameObject;
                CurrentBoardBG = null;
                Assert.IsTrue(CurrentCityMap != null, "CurrentCityMap != null");
                Assert.IsTrue(CurrentBoardBG == null, "CurrentBoardBG == null");
            }

            if (useType == AssetBundleWorldUseType.GameView)
            {
                CurrentBoardBG = asset as GameObject;
                CurrentCityMap = null;
                Assert.IsTrue(CurrentBoardBG != null, "CurrentBoardBG != null");
                Assert.IsTrue(CurrentCityMap == null, "CurrentCityMap == null");
            }

            // Important: Unload all unused asset bundle assets since they are no longer needed.
            Resources.UnloadUnusedAssets();

            CurrentWorldUseType = useType;
        }

        /// <summary>
        /// The four serialized references must be assigned in the inspector. The bundle
        /// configuration is read from the Resources text asset named by
        /// AssetBundleConfiguration.ConfigurationName and parsed with LitJson.
        /// </summary>
        private void Awake()
        {
            Assert.IsTrue(awsCredentials != null, "credentials != null");
            Assert.IsTrue(credentialsObject != null, "credentialsObject != null");
            Assert.IsTrue(gameConfig != null, "gameConfig != null");
            Assert.IsTrue(userData != null, "userData != null");

            string configJson = Resources.Load<TextAsset>(AssetBundleConfiguration.ConfigurationName).text;
            standardConfiguration = JsonMapper.ToObject<AssetBundleConfiguration>(configJson);
            Assert.IsTrue(standardConfiguration != null, "standardConfiguration != null");
        }

        private void Start()
        {
            TryToDeleteOldFiles();

            // The handler is subscribed only when credentials aren't ready yet, so
            // OnCredentialsReady runs once on either path.
            if (awsCredentials.CredentialsReady)
            {
                OnCredentialsReady(awsCredentials.Credentials);
            }
            else
            {
                awsCredentials.OnCredentialsReady += OnCredentialsReady;
            }
        }

        private void OnCredentialsReady(CognitoAWSCredentials credentials)
        {
            // Unsubscribing does nothing when the call came straight from Start; after an event,
            // it keeps a later event from building a second client.
            awsCredentials.OnCredentialsReady -= OnCredentialsReady;

            client = new AmazonS3Client(credentials, AWSConfiguration.Region);
            if (shouldStartDownload)
            {
                shouldStartDownload = false;
                StartDownload();
            }
        }

        /// <summary>
        /// Runs the cleanup once per manager. The flag is set before the work so that repeated
        /// calls skip it, and it is reset on an exception so the next load or download retries;
        /// errors are logged and not passed to the caller.
        /// </summary>
        private void TryToDeleteOldFiles()
        {
            if (deletionCalled)
            {
                return;
            }

            LogCall();

            try
            {
                deletionCalled = true;

                DeleteDepricatedVersions();
                DeleteAllOldVersions();
            }
            catch (Exception exception)
            {
                deletionCalled = false;
                LogCall(exception);
            }
        }

        private void DeleteDepricatedVersions()
        {
            // Delete all files from the old prefix-free version. Must be deleted since they are included in StreamingAssets now.
            string oldWhitespacedKey = string.Format("mahjongcity_{0}--{1}", Application.platform, "*").ToLowerInvariant();

            // On Android, for example, the pattern becomes "mahjongcity_android--*". The statement
            // that follows deletes files named by each plain, unhashed key; File.Delete doesn't
            // throw for a file that isn't there.
            Directory.GetFiles(Application.persistentDataPath, oldWhitespacedKey).Foreach(File.Delete);

            // Delete all old keys.
            standardConfiguration.GetAllHashedKeys().Foreach(hashedKey => File.Delete(ToPersistentDataPath(AssetBundleKeyHelper.ToKey(hashedKey))));
        }

        /// <summary>
        /// With force left false, the current hashed version of each key is kept and only older
        /// versions are removed.
        /// </summary>
        private void DeleteAllOldVersions(bool force = false)
        {
            standardConfiguration.GetAllHashedKeys().Foreach(hashedKey => DeleteOldVersions(AssetBundleKeyHelper.ToKey(hashedKey), force));
        }

        /// <summary>
        /// Candidates come from the glob built by ToWhitespacedHashedKey, and a candidate is
        /// deleted unless its path contains the key's current hashed name. It also runs before each
        /// download, so the new file replaces older versions.
        /// </summary>
        private void DeleteOldVersions(string key, bool force = false)
        {
            LogCall(key);

            // Find all files that look like they might be an old version of the current world.
            Directory.GetFiles(Application.persistentDataPath, AssetBundleKeyHelper.ToWhitespacedHashedKey(key)).Foreach(filePath =>
            {
                // Check if its already the newest version. If so, dont delete.
                bool isCurrentVersion = filePath.Contains(standardConfiguration.GetHashedKey(key));

                if (!isCurrentVersion || force)
                {
                    // Delete the file path.
                    File.Delete(filePath);
                }
            });
        }

        /// <summary>
        /// A background download needs a LAN connection. Without one, it returns before
        /// isDownloading is set, so a later call can try again.
        /// </summary>
        private void StartDownload()
        {
            LogCall();

            if (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                LogCall("Aborted. No WiFi or cable connection");
                return;
            }

            // Calling StartDownload while a download is still running trips this assertion.
            Assert.IsFalse(isDownloading, "isDownloading");

            isDownloading = true;
            filesDownloaded = 0;

            StartCoroutine(DownloadHashedKeysAsync());
        }

        private List<string> GetHashedKeysToDownload()
        {
            // This implements the download rules:
            // Unlocked worlds only. If already downloaded, do not download again.
            // If the device can predownload, download all worlds up to WorldsToPredownload worlds ahead.
            // Otherwise download the current and the next world only.

            int maxUnlockedWorldIndex = Math.Min(gameConfig.GameParameters.MaxWorlds - 1, userData.Progress.MaxWorld);

            // Find the list of worlds to download based on rules.
            List<string> worldNamesToDownload = new List<string>();
            // Example: MaxWorlds 10 and MaxWorld 3 give a maximum unlocked index of 3. With
            // predownloading, worlds 0 through 5 are listed; otherwise worlds 3 and 4 are listed.
            // Both ranges are capped by the world count.
            if (DataFramework.Instance.DeviceCapabilities.PreDownloadWorlds)
            {
                for (int i = 0; i < gameConfig.Worlds.GetWorldCount() && i <= maxUnlockedWorldIndex + WorldsToPredownload; i++)
                {
                    worldNamesToDownload.Add(gameConfig.Worlds[i].worldName.ToLowerInvariant());
                }
            }
            else
            {
                for (int i = maxUnlockedWorldIndex; i < gameConfig.Worlds.GetWorldCount() && i <= maxUnlockedWorldIndex + 1; i++)
                {
                    worldNamesToDownload.Add(gameConfig.Worlds[i].worldName.ToLowerInvariant());
                }
            }

            // A hashed key is kept only if it is neither included in StreamingAssets nor already
            // in persistent storage, and its world name, the second item from FromHashedKey, is in
            // the lowercased list built above.
            return standardConfiguration.GetAllHashedKeys().Where(hashedKey =>
            {
                string key = AssetBundleKeyHelper.ToKey(hashedKey);

                // If the file is included in the project we are done.
                bool isIncluded = standardConfiguration.IsIncluded(key);
                if (isIncluded)
                {
                    return false;
                }

                // If the file is already downloaded we are done.
                bool isInPersistentStorage = File.Exists(ToPersistentDataPath(hashedKey));
                if (isInPersistentStorage)
                {
                    return false;
                }

                // If the file is not included in the download list, we are done.
                string worldname = AssetBundleKeyHelper.FromHashedKey(hashedKey).Item2;
                return worldNamesToDownload.Contains(worldname);
            }).ToList();
        }

        /// <summary>
        /// Hands each queued key to DownloadHashedKeyAsync while fewer than MaxConcurrentDownloads
        /// are in flight. The loop ends when OnEverythingDownloaded clears isDownloading after
        /// every file has reported back.
        /// </summary>
        private IEnumerator DownloadHashedKeysAsync()
        {
            LogCall();
            Assert.IsTrue(isDownloading, "isDownloading");

            List<string> hashedKeysToDownload = GetHashedKeysToDownload();
            if (hashedKeysToDownload.IsNullOrEmpty())
            {
                LogCall("Skipped. Nothing to download");
                OnEverythingDownloaded();
                yield break;
            }

            filesInDownload = 0;
            // filesToDownload is the target that OnHashedKeyDownloaded compares the finished count
            // against.
            filesToDownload = hashedKeysToDownload.Count;

            while (isDownloading)
            {
                // Wait until we are below the maximum concurrent download limit.
                if (filesInDownload >= MaxConcurrentDownloads)
                {
                    yield return null;
                }
                // Start downloading new files if we are under the concurrency limit.
                else if (hashedKeysToDownload.Count > 0)
                {
                    // Take the file name out of the list and start the download.
                    string hashedKey = hashedKeysToDownload[0];
                    hashedKeysToDownload.RemoveAt(0);

                    // Make sure there is actually a file name to download. Shouldnt happen in release mode.
                    if (hashedKey == null)
                    {
                        yield return null;
                    }

                    filesInDownload++;
                    // Each completion callback captures its own hashedKey, because the variable is
                    // declared inside the loop body.
                    StartCoroutine(DownloadHashedKeyAsync(hashedKey, () => OnHashedKeyDownloaded(hashedKey)));
                }
            }
        }

        /// <summary>
        /// Also called for failed downloads, so the background run still finishes. A failed file is
        /// absent from persistent storage, so the next run selects it again.
        /// </summary>
        private void OnHashedKeyDownloaded(string hashedKey)
        {
            Assert.IsFalse(hashedKey.IsNullOrEmpty(), "hashedKey.IsNullOrEmpty()");

            filesInDownload--;
            if (++filesDownloaded == filesToDownload)
            {
                OnEverythingDownloaded();
            }
        }

        private void OnEverythingDownloaded()
        {
            LogCall();

            isDownloading = false;
        }

        /// <summary>
        /// Gives its result as the last value it yields: true if the object was fetched and written
        /// under its hashed key in persistentDataPath, false otherwise. doneCallback runs after
        /// that.
        /// </summary>
        private IEnumerator DownloadHashedKeyAsync(string hashedKey, Action doneCallback = null)
        {
            LogCall(hashedKey);

            Assert.IsFalse(hashedKey.IsNullOrEmpty(), "hashedKey.IsNullOrEmpty()");

            bool isDone = false;
            bool success = false;

            // ReSharper disable once RedundantCast
            if ((object)client == null)
            {
                LogCall("Aborted. No client intialized yet");
                isDone = true;
            }
            else
            {
                // The object key is the configuration's remote prefix plus the hashed key, in the
                // bucket named by the credentials data. The response arrives in a callback, so the
                // coroutine polls isDone each frame below.
                client.GetObjectAsync(credentialsObject.Data.S3BucketGameParametersDomainName, standardConfiguration.RemotePrefix + hashedKey, responseObject =>
                {
                    // If we succeded in downloading the file, save it to persistent memory.
                    if (responseObject.Exception == null)
                    {
                        try
                        {
                            // We do read here, but we handle the error.
                            DeleteOldVersions(AssetBundleKeyHelper.ToKey(hashedKey));

                            using (Stream stream = responseObject.Response.ResponseStream)
                            {
                                // The buffer is sized from the reported stream length and filled
                                // in a loop, because Read may return fewer bytes than asked for; a
                                // zero read stops the loop early.
                                byte[] buffer = new byte[stream.Length];
                                int offset = 0;
                                while (offset < buffer.Length)
                                {
                                    int read = stream.Read(buffer, offset, buffer.Length - offset);
                                    if (read <= 0)
                                    {
                                        break;
                                    }

                                    offset += read;
                                }

                                File.WriteAllBytes(ToPersistentDataPath(hashedKey), buffer);
                            }

                            LogCall(hashedKey, "Downloaded");
                            success = true;
                        }
                        catch (Exception exception)
                        {
                            LogCall(hashedKey, exception);
                            success = false;
                        }
                        finally
                        {
                            // Setting isDone in finally makes sure the polling loop below ends
                            // even if writing throws.
                            isDone = true;
                        }
                    }
                    else
                    {
                        LogCall(hashedKey, responseObject.Exception);
                        success = false;
                        isDone = true;
                    }
                });
            }

            while (!isDone)
            {
                yield return null;
            }

            // Yielded before the callback, so a caller running this as a nested coroutine reads
            // the result from Current.
            yield return success;
            if (doneCallback != null)
            {
                doneCallback();
            }
        }

        /// <summary>
        /// Resolves a bundle by trying the local path first, then a download if one is allowed,
        /// then LoadFromFileAsync. The bundle, or null, is the last value yielded.
        /// </summary>
        private IEnumerator LoadAssetBundle(AssetBundleType type, string worldName, Func<IEnumerator> askForDownloadFunc)
        {
            string hashedKey = standardConfiguration.GetHashedKey(type, worldName);
            string localFileName = GetLocalFileName(hashedKey);

            bool fileWasDownloaded = false;

            if (localFileName.IsNullOrEmpty())
            {
                // If there is no WiFi connection, ask for download permission.
                bool downloadIsAllowed = downloadIsAllowedForCurrentLoad || askForDownloadFunc == null;
                // Without askForDownloadFunc, the download is always allowed. With one, the player
                // is asked only when not on a LAN, and any answer other than true counts as no.
                // The answer is stored, so a later bundle in the same load doesn't ask again after
                // a yes.
                if (!downloadIsAllowed)
                {
                    IEnumerator askForDownloadRequest = askForDownloadFunc();
                    yield return askForDownloadRequest;
                    downloadIsAllowed = downloadIsAllowedForCurrentLoad = (askForDownloadRequest.Current as bool?).GetValueOrDefault();
                }

                if (downloadIsAllowed)
                {
					DataFramework.Instance.AnalyticsDataDispatcher.FireAssetBundleDownloadAttempting(new AnalyticsDataDispatching.AnalyticsAssetBundleData { World = worldName, Type = type.ToString(), Hash = hashedKey }, AnalyticsDataDispatching.AnalyticsFireMode.Instant);

                    // Wait for the download to be done, whatever the result.
                    IEnumerator downloadAssetBundleRequest = DownloadHashedKeyAsync(hashedKey);
                    yield return downloadAssetBundleRequest;

                    bool? downloadAssetBundleSuccess = downloadAssetBundleRequest.Current as bool?;
                    // A false or missing result leaves localFileName null, so the failure is
                    // logged further down and null is yielded.
                    if (downloadAssetBundleSuccess == true)
                    {
                        localFileName = GetLocalFileName(hashedKey);
                        fileWasDownloaded = true;
                    }
                }
            }

            // Only if the file was downloaded, log it.
            if (fileWasDownloaded)
            {
				DataFramework.Instance.AnalyticsDataDispatcher.FireAssetBundleDownloadSuccess(new AnalyticsDataDispatching.AnalyticsAssetBundleData { World = worldName, Type = type.ToString(), Hash = hashedKey }, AnalyticsDataDispatching.AnalyticsFireMode.Instant);

                // If an embedded file was downloaded, something went wrong when inculding files into the project.
                string key = AssetBundleKeyHelper.ToKey(hashedKey);
                if (standardConfiguration.IsIncluded(key))
                {
                    throw new InvalidOperationException("An included item has been downloaded. Key: " + key);
                }
            }

            if (!localFileName.IsNullOrEmpty())
            {
                // localFileName is either the persistent-storage path or the StreamingAssets path,
                // as chosen by GetLocalFileName.
                AssetBundleCreateRequest assetBundleCreateRequest = AssetBundle.LoadFromFileAsync(localFileName);
                while (!assetBundleCreateRequest.isDone)
                {
                    yield return null;
                }

                yield return assetBundleCreateRequest.assetBundle;
            }
            else
            {
                Logger.Log(Logger.LogCode.AssetBundleDownloadFail, "World: " + worldName + " Type: " + type, "Hash: " + hashedKey);

                yield return null;
            }
        }

        /// <summary>
        /// Maps the bundle type to an asset-name fragment; any other type returns null instead of a
        /// coroutine.
        /// </summary>
        private static IEnumerator LoadAsset(AssetBundle assetBundle, AssetBundleType type)
        {
            switch (type)
            {
                case AssetBundleType.WorldData:
                    return LoadAsset(assetBundle, WorldDataAssetName);
                case AssetBundleType.World:
                    return LoadAsset(assetBundle, WorldAssetName);
            }

            return null;
        }

        /// <summary>
        /// Maps the use type to an asset-name fragment; any other use type returns null instead of
        /// a coroutine.
        /// </summary>
        private static IEnumerator LoadAsset(AssetBundle assetBundle, AssetBundleWorldUseType useType)
        {
            switch (useType)
            {
                case AssetBundleWorldUseType.CityMap:
                    return LoadAsset(assetBundle, CityMapAssetName);
                case AssetBundleWorldUseType.GameView:
                    return LoadAsset(assetBundle, GameViewAssetName);
            }

            return null;
        }

        /// <summary>
        /// Picks the first asset name that contains the fragment. It yields the loaded object, or
        /// null when no name matches, which the callers' asserts then catch.
        /// </summary>
        private static IEnumerator LoadAsset(AssetBundle assetBundle, string assetSubName)
        {
            string assetName = assetBundle.GetAllAssetNames().FirstOrDefault(n => n.Contains(assetSubName));
            if (string.IsNullOrEmpty(assetName))
            {
                yield return null;
            }
            else
            {
                AssetBundleRequest assetBundleRequest = assetBundle.LoadAssetAsync(assetName);
                while (!assetBundleRequest.isDone)
                {
                    yield return null;
                }

                yield return assetBundleRequest.asset;
            }
        }

        /// <summary>
        /// Prefers a downloaded copy in persistentDataPath. It falls back to the StreamingAssets
        /// path only for keys marked as included, without checking that the file exists, and
        /// otherwise returns null, which LoadAssetBundle treats as needing a download.
        /// </summary>
        private string GetLocalFileName(string fileName)
        {
            string persistentPath = ToPersistentDataPath(fileName);
            string streamingPath = ToStreamingAssetsPath(fileName);
            string key = AssetBundleKeyHelper.ToKey(fileName);

            return File.Exists(persistentPath) ? persistentPath
                : standardConfiguration.IsIncluded(key) ? streamingPath
                    : null;
        }

        private static string ToPersistentDataPath(string path)
        {
            return Application.persistentDataPath + "/" + path;
        }

        private static string ToStreamingAssetsPath(string path)
        {
            return Application.streamingAssetsPath + "/" + path;
        }

        /// <summary>
        /// Logs only in debug builds. Frame 1 of the stack trace is the calling method, so the
        /// message names the caller, and any Exception arguments are also logged with their stack
        /// traces.
        /// </summary>
        private void LogCall(params object[] args)
        {
            if (Debug.isDebugBuild)
            {
                string argsString = args.IsNullOrEmpty() ? string.Empty : string.Join(", ", args.Select(a => a.ToString()).ToArray());
                string message = string.Format("ABMTEST - {0}::{1}({2})", GetType().Name, new StackTrace().GetFrame(1).GetMethod().Name, argsString);
                Debug.Log(message);

                if (!args.IsNullOrEmpty())
                {
                    // ReSharper disable once PossibleInvalidCastException
                    args.OfType<Exception>().Foreach(Debug.LogException);
                }
            }
        }
    }
}
