/*
 * Manages the load-and-show lifecycle of one AdMob ad slot whose concrete type is supplied by a
 * subclass. Update checks ShouldCache every frame and calls Cache on a doubling backoff, and Cache
 * has the subclass create the ad and sets AdState to Loading. SDK callbacks are queued onto the
 * main thread through mainThreadDispatcher and move AdState from Loaded through Showing, Opening
 * and Started; closing destroys the ad and caches again. The static isShowingAd is shared by all
 * instances, so no instance caches or shows while any ad is on screen, and the back button is
 * claimed during that time. Targeting values collected from progress and Facebook user events are
 * turned into an AdRequest by GenerateAdRequest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belrino.Extension;

namespace Belrino
{
    using GoogleMobileAds.Api;
    using Belrino.Mahjong;
    using Belrino.Mahjong.AnalyticsDataDispatching;

    /// <summary>
    /// baseclass for admob ad types (currently interstitials and rewarded). its main purpose (next to caching ads) is exposing events derived the game needs; i.e events for successfull rewarded videos
    /// </summary>
    public abstract class AdMobIntegration : MonoBehaviour, IBackButtonListener
    {
        /// <summary>
        /// test device ids; GenerateAdRequest adds them only when the credentials enable test ads
        /// and the deployment stage is not "p".
        /// </summary>
        [SerializeField]
        private string[] deviceIds;

        [SerializeField]
        private FBHandler fbHandler;

        [SerializeField]
        private CredentialsObject credentialsObject;

        [SerializeField]
        protected AnalyticsDataDispatcher analytics;

        [SerializeField]
        protected GameConfigBehaviour gameConfig;

        [SerializeField]
        protected UserDataBehaviour userData;

        [SerializeField]
        protected MainThreadDispatcher mainThreadDispatcher;

        /// <summary>
        /// static, so it is shared across every subclass instance; it is set in Show and cleared in
        /// OnAdClosed, or in OnDisable when the disabled instance was mid-show.
        /// </summary>
        protected static bool isShowingAd;

        /// <summary>
        /// seconds to wait before the next Update-driven cache attempt; it doubles after each
        /// attempt and goes back to 10 in OnAdLoaded.
        /// </summary>
        protected float reloadInterval = BaseReloadInterval;

        /// <summary>
        /// countdown in unscaled seconds; it only ticks down while ShouldCache allows caching, and
        /// a cache attempt happens once it reaches zero or below.
        /// </summary>
        protected float reloadCooldown;

        protected Coroutine forceLoadRoutine;
            
        /// <summary>
        /// holds reloadInterval while ForceLoad temporarily replaces it with a short interval.
        /// </summary>
        protected float cachedInterval;

        private const string GenderString = "gender";

        private const string BirthdayString = "birthday";

        private const string MaxLevelString = "maxUnlockedLevel";

        private const string AppVersionString = "appVersion";

        private const string DeviceModelString = "device";

        private const float BaseReloadInterval = 10;
        
        /// <summary>
        /// while true, ShouldCache allows caching even on the game board screen.
        /// </summary>
        private bool isForcingCache;

        private AdState adState;
        
        protected string cachedMediator;

        /// <summary>
        /// targeting data for requests; the gender and birthday entries hold typed values, and
        /// every other entry is sent as a string extra.
        /// </summary>
        private readonly Dictionary<string, object> extraRequestInfo = new Dictionary<string, object>();

        /// <summary>
        /// to overwrite: should create a ad instance (call createAd)
        /// </summary>
        protected abstract void CreateAd();

        /// <summary>
        /// to overwrite: should destroy a ad instance (call destroy)
        /// </summary>
        protected abstract void DestroyAd();

        /// <summary>
        /// to overwrite: should show the ad
        /// </summary>
        protected abstract void StartAd();

        /// <summary>
        /// to overwrite: whether or not the ad is cached already and can be shown
        /// </summary>
        protected abstract bool IsLoaded();

        /// <summary>
        /// to overwrite: class name of ad mediator in use
        /// </summary>
        protected abstract string GetClassName();

        /// <summary>
        /// raised only when AdState actually changes, not on every assignment.
        /// </summary>
        public event EventHandler AdLoadingStateChanged;

        /// <summary>
        /// to overwrite: implement specific logic here to enforce showing ads multiple times
        /// </summary>
        protected virtual void AdShowing() { }

        /// <summary>
        /// to overwrite: implement logic for reopening the ad type
        /// </summary>
        protected virtual void AfterAdClosed(EventArgs args) { }

        public AdState AdState
        {
            get
            {
                return adState;
            }

            // assigning the current state again only logs and fires no event.
            protected set
            {
                Debug.Log("Changing AdState from " + adState + " to " + value);
                
                var oldState = adState;

                adState = value;

                if (value != oldState && AdLoadingStateChanged != null)
                {
                    AdLoadingStateChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// debug-menu ids take priority over the configured AdMob id; an empty id makes ShouldCache
        /// refuse, so nothing is ever loaded.
        /// </summary>
        protected virtual string AdId { get { return DebugMenu.UseDebugAdIds ? (AdType == AdType.RewardedVideo ? DebugMenu.CurrentAdIdRewarded : DebugMenu.CurrentAdIdInterstitial) : 
                                                                         gameConfig.AdsConfiguration.GetAdId(AdNetworkType.AdMob, AdType); } }

        public abstract AdType AdType { get; }

        private void Awake()
        {
            UnityEngine.Assertions.Assert.IsTrue(analytics != null, "analytics != null");
            UnityEngine.Assertions.Assert.IsTrue(userData != null, "userData != null");
            UnityEngine.Assertions.Assert.IsTrue(gameConfig != null, "gameConfig != null");
            UnityEngine.Assertions.Assert.IsTrue(fbHandler != null, "fbHandler != null");
            UnityEngine.Assertions.Assert.IsTrue(credentialsObject != null, "credentialsObject != null");
            UnityEngine.Assertions.Assert.IsTrue(userData != null, "userData != null");
            UnityEngine.Assertions.Assert.IsTrue(mainThreadDispatcher != null, "mainThreadDispatcher != null");
        }

        /// <summary>
        /// each extraRequestInfo entry is converted into a builder call; the gender and birthday
        /// entries must hold a Gender and a DateTime, or the casts throw, and other values must be
        /// non-null for ToString.
        /// </summary>
        protected AdRequest GenerateAdRequest()
        {
            var requestBuilder = new AdRequest.Builder();

            foreach (var requestPair in extraRequestInfo)
            {
                switch (requestPair.Key)
                {
                    case GenderString:
                        requestBuilder.SetGender((Gender)requestPair.Value);
                        break;

                    case BirthdayString:
                        requestBuilder.SetBirthday((DateTime)requestPair.Value);
                        break;

                    default:
                        requestBuilder.AddExtra(requestPair.Key, requestPair.Value.ToString());
                        break;
                }
            }

            // test devices are registered only when all three conditions hold; an empty or null
            // deviceIds skips the block.
            if (!credentialsObject.Data.DeploymentStage.Equals("p") && credentialsObject.Data.AdmobUseTestAds.Equals("true") && !deviceIds.IsNullOrEmpty())
            {
                foreach (var deviceId in deviceIds)
                {
                    requestBuilder.AddTestDevice(deviceId);
                }
            }

            return requestBuilder.Build();
        }

        /// <summary>
        /// to overwrite: (remember to call this baseimplementation, too)
        /// </summary>
        protected virtual void Start()
        {
            // the listeners are removed before they are added, so running Start more than once
            // does not subscribe the handlers twice, since removing an absent handler does
            // nothing.
            RemoveEventListeners();
            AddEventListeners();
            extraRequestInfo[AppVersionString] = Application.version;
            extraRequestInfo[DeviceModelString] = SystemInfo.deviceModel;

            // seeds the max level and gender right away, so the first request carries them without
            // waiting for a change event.
            OnProgressChanged(null);
            OnFbUserContentChanged(fbHandler.Me);
        }

        /// <summary>
        /// initiates the ad creation
        /// </summary>
        protected virtual void Cache()
        {
            // ShouldCache also clears a stale loaded ad, so that check has to run before IsLoaded
            // is checked.
            if (!ShouldCache())
            {
                return;
            }

            // if the subclass already holds a loaded ad, nothing is created and AdState is left
            // unchanged.
            if (!IsLoaded())
            {
                CreateAd();
                analytics.FireAdLoading(new AnalyticsAdData { AdType = AdType.ToString(), ClassName = GetClassName() }, AnalyticsFireMode.Instant);

                Debug.Log(string.Format("{0}: {1}", "AdMob::AdLoading", AdType));

                AdState = AdState.Loading;
            }
        }

        /// <summary>
        /// If ad loaded, but no ad shown -> probably stayed too long in the Editor app
        /// </summary>
        private void DestroyNoLongerLoadedAd()
        {
            // state says Loaded but the SDK no longer reports a loaded ad; destroying it and
            // resetting to NotLoaded lets ShouldCache return true again.
            if (AdState == AdState.Loaded && !IsLoaded())
            {
                DestroyAd();
                AdState = AdState.NotLoaded;
            }
        }

        /// <summary>
        /// starts showing the ad and prepares for handling right
        /// </summary>
        /// <returns>whether or not the ad was loaded an hence started to show</returns>
        protected bool Show()
        {
            // all three checks must pass, including the one against the SDK itself; on failure it
            // returns false without changing any state.
            if (isShowingAd || AdState != AdState.Loaded || !IsLoaded())
            {
                return false;
            }

            // the flag and state are set before StartAd because OnAdOpening asserts isShowingAd
            // and the Showing state.
            isShowingAd = true;
            AdState = AdState.Showing;
            StartAd();

            return true;
        }

        private bool ShouldCache()
        {
            // the checks run in order (an ad is showing, editor, no ad id, game board without
            // forcing, no network); only after them may a stale ad be destroyed, and caching is
            // allowed only from FailedToLoad or NotLoaded.
            if (isShowingAd || Application.isEditor || AdId.IsNullOrEmpty())
            {
                return false;
            }

            if (!isForcingCache && DataFramework.Instance.ScreenObserver.Current == Screens.GameBoard)
            {
                return false;
            }

            if (DataFramework.Instance.NetworkReachabilityChecker.LastState == NetworkReachability.NotReachable)
            {
                return false;
            }

            DestroyNoLongerLoadedAd();

            return AdState == AdState.FailedToLoad || AdState == AdState.NotLoaded;
        }

        private void Update()
        {          
            // because Cache sets the state to Loading, ShouldCache is false while a load is
            // pending, so the cooldown stays frozen until the load fails or the ad closes.
            if (!ShouldCache())
            {
                return;
            }

            // backoff example: at a cooldown of 0 the first attempt runs at once, setting the
            // cooldown to 10 and the interval to 20; after a failure the next attempts follow
            // after 10 s, then 20 s, then 40 s, and so on.
            if (reloadCooldown <= 0)
            {
                // clears the failure first so that the state reads NotLoaded if Cache does not
                // create a new ad.
                if (AdState == AdState.FailedToLoad)
                {
                    AdState = AdState.NotLoaded;
                }

                reloadCooldown = reloadInterval;
                reloadInterval *= 2;
                Cache();
            }
            else
            {
                reloadCooldown -= Time.unscaledDeltaTime;
            }
        }

        private void OnDisable()
        {
            DestroyAd();
            // the shared show flag is released only if this instance was somewhere in its show
            // sequence, so disabling an idle instance does not clear another instance's flag.
            if (AdState == AdState.Showing || AdState == AdState.Opening || AdState == AdState.Started || AdState == AdState.Rewarded)
            {
                isShowingAd = false;
            }

            AdState = AdState.NotLoaded;
            RemoveEventListeners();
        }

        #region eventlisteners

        private void AddEventListeners()
        {
            userData.ProgressChanged += OnProgressChanged;
            fbHandler.Me.UserDataChanged += OnFbUserContentChanged;
        }

        private void RemoveEventListeners()
        {
            userData.ProgressChanged -= OnProgressChanged;
            fbHandler.Me.UserDataChanged -= OnFbUserContentChanged;
        }

        private void OnProgressChanged(Dictionary<string, string> dict)
        {
            // stores the absolute index of the highest level plus one, as a string; for example,
            // absolute index 4 is sent as "5".
            extraRequestInfo[MaxLevelString] = (gameConfig.Worlds.GetAbsoluteLevelIndex(userData.Progress.Max) + 1).ToString();
        }

        private void OnFbUserContentChanged(FBUser user)
        {
            // any value other than "male" or "female" maps to Unknown.
            switch (user.Gender)
            {
                case "male":
                    extraRequestInfo[GenderString] = Gender.Male;
                    break;

                case "female":
                    extraRequestInfo[GenderString] = Gender.Female;
                    break;

                default:
                    extraRequestInfo[GenderString] = Gender.Unknown;
                    break;
            }
        }

        #endregion

        #region Implementation of IBackButtonListener

        public GoogleBackButtonState OnGoogleBackButtonPressed()
        {
            // while any ad is showing, the back button press is claimed so the game does not react
            // to it.
            return isShowingAd ? GoogleBackButtonState.Claimed : GoogleBackButtonState.Dismissed;
        }

        #endregion

        #region ad-eventhandling
        /* backbutton-doc:
            * - isShowingAd will only ever be set while an ad is showing (-> main+rewitem derived), so it will show fine -> save to check!
            * - isShowingAd will be set to false only in AdClosed
            */

        protected virtual void OnAdLoaded(object sender, EventArgs args)
        {
            // the backoff is reset directly on the calling thread, so the next failure starts
            // again from 10 seconds; the state changes themselves are queued.
            reloadInterval = BaseReloadInterval;
            reloadCooldown = 0;

            // the SDK may raise this callback off the main thread, so AdState, the analytics call
            // and the logging run in the queued action.
            mainThreadDispatcher.Enqueue(() =>
                {
                    UnityEngine.Assertions.Assert.IsTrue(AdState == AdState.Loading, "AdState == AdState.Loading (Value:" + AdState + ", AdType: " + AdType + ")");

                    AdState = AdState.Loaded;
                    cachedMediator = GetClassName();
                    Debug.Log(string.Format("{0}: {1} with {2}", "AdMob::OnAdLoaded", AdType, args));
                    analytics.FireAdLoaded(new AnalyticsAdData { AdType = AdType.ToString(), ClassName = GetClassName() }, AnalyticsFireMode.Instant);
                });
        }

        protected virtual void OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            mainThreadDispatcher.Enqueue(() =>
                {
                    UnityEngine.Assertions.Assert.IsTrue(AdState == AdState.Loading, "AdState == AdState.Loading (Value:" + AdState + ", AdType: " + AdType + ")");

                    AdState = AdState.FailedToLoad;
                    Debug.Log(string.Format("{0}: {1} with {2}", "AdMob::OnAdFailedToLoad", AdType, args.Message));
                    analytics.FireAdFailedToLoad(new AnalyticsAdData { AdType = AdType.ToString(), AdMessage = args.Message, ClassName = GetClassName() }, AnalyticsFireMode.Instant);       
                    // these messages count as platform or connectivity issues and go only to
                    // analytics; any other message is also logged, with a code chosen by ad type.
                    var isPlatformIssue = args.Message == "Internal error" || args.Message == "No fill" || args.Message.Contains("No ad") || 
                                          args.Message == "Network Error" || args.Message.Contains("background loading") || args.Message == "No network connection";

                    if (!isPlatformIssue)
                    {
                        var code = Logger.LogCode.None;
                        switch (AdType)
                        {
                            case AdType.Interstitial:
                                code = Logger.LogCode.AdMobFailedToLoadInterstitial;
                                break;
                            case AdType.RewardedVideo:
                                code = Logger.LogCode.AdMobFailedToLoadRewardedVideo;
                                break;
                        }

                        Logger.Log(code, args.Message, string.Empty);
                    }

                    // the failed ad is discarded so that the next Cache from Update builds a new
                    // one.
                    DestroyAd();
                });
        }

        protected virtual void OnAdOpening(object sender, EventArgs args)
        {
            mainThreadDispatcher.Enqueue(() =>
                {
                    UnityEngine.Assertions.Assert.IsTrue(isShowingAd, "isShowingAd");
                    UnityEngine.Assertions.Assert.IsTrue(AdState == AdState.Showing, "AdState == AdState.Showing (Value:" + AdState + ", AdType: " + AdType + ")");

                    AdState = AdState.Opening;
                    // the subclass hook runs and the music is faded before the analytics call; the
                    // mediator reported is the one saved when the ad loaded.
                    AdShowing();
                    AudioController.Instance.FadeOutMusic();
                    Debug.Log(string.Format("{0}: {1} with {2}", "AdMob::OnAdOpening", AdType, args));
                    analytics.FireAdOpening(new AnalyticsAdData { AdType = AdType.ToString(), ClassName = cachedMediator }, AnalyticsFireMode.Instant);
                });
        }

        protected virtual void OnAdStarted(object sender, EventArgs args)
        {
            mainThreadDispatcher.Enqueue(() =>
                {
                    UnityEngine.Assertions.Assert.IsTrue(isShowingAd, "isShowingAd");
                    UnityEngine.Assertions.Assert.IsTrue(AdState == AdState.Opening, "AdState == AdState.Opening (Value:" + AdState + ", AdType: " + AdType + ")");

                    AdState = AdState.Started;
                    Debug.Log(string.Format("{0}: {1} with {2}", "AdMob::OnAdStarted", AdType, args));
                });
        }

        protected virtual void OnAdClosed(object sender, EventArgs args)
        {
            mainThreadDispatcher.Enqueue(() =>
                {
                    UnityEngine.Assertions.Assert.IsTrue(isShowingAd, "isShowingAd");
                    UnityEngine.Assertions.Assert.IsTrue(AdState == AdState.Started || AdState == AdState.Rewarded || AdState == AdState.Opening, "AdState == AdState.Started || AdState == AdState.Rewarded || AdState == AdState.Opening (Value:" + AdState + ", AdType: " + AdType + ")");

                    // the flag is cleared and the state set to NotLoaded before Cache, so
                    // ShouldCache passes and the next ad starts loading right after AfterAdClosed.
                    isShowingAd = false;
                    Debug.Log(string.Format("{0}: {1} with {2}", "AdMob::OnAdClosed", AdType, args));
                    analytics.FireAdClosed(new AnalyticsAdData { AdType = AdType.ToString(), ClassName = cachedMediator }, AnalyticsFireMode.Instant);
                    AudioController.Instance.FadeInMusic();
                    AdState = AdState.NotLoaded;
                    DestroyAd();
                    AfterAdClosed(args);

                    Cache();
                });
        }

        protected virtual void OnAdLeavingApplication(object sender, EventArgs args)
        {
            mainThreadDispatcher.Enqueue(() =>
                {
                    UnityEngine.Assertions.Assert.IsTrue(isShowingAd, "isShowingAd");
                    UnityEngine.Assertions.Assert.IsTrue(AdState == AdState.Started || AdState == AdState.Rewarded || AdState == AdState.Opening, "AdState == AdState.Started || AdState == AdState.Rewarded || AdState == AdState.Opening (Value:" + AdState + ", AdType: " + AdType + ")");

                    // only reports to analytics; the ad state is left as it is.
                    Debug.Log(string.Format("{0}: {1} with {2}", "AdMob::OnAdLeavingApplication", AdType, args));
                    analytics.FireAdLeavingApplication(new AnalyticsAdData { AdType = AdType.ToString(), ClassName = cachedMediator }, AnalyticsFireMode.Instant);
                });
        }

        #endregion

        /// <summary>
        /// initiates 4 seconds of forced caching
        /// </summary>
        public void TriggerForceLoad()
        {
            // a running force load is stopped and the saved interval restored first, so the new
            // ForceLoad saves the real interval and not its own short one.
            if (forceLoadRoutine != null)
            {
                StopCoroutine(forceLoadRoutine);

                reloadInterval = cachedInterval;
                isForcingCache = false;
            }

            forceLoadRoutine = StartCoroutine(ForceLoad());
        }

        /// <remarks> see <see cref="TriggerForceLoad"/> </remarks>
        private System.Collections.IEnumerator ForceLoad()
        {
            // a cooldown of 0 makes the next Update attempt a load at once, and the 0.2 s interval
            // doubles per attempt (0.2, 0.4, 0.8, ...) during the 4 s window.
            reloadCooldown = 0;
            isForcingCache = true;

            cachedInterval = reloadInterval;
            reloadInterval = 0.2F;

            yield return new WaitForSeconds(4);

            // the interval saved at the start is restored, which drops any doubling or reset that
            // happened during the window.
            reloadInterval = cachedInterval;
            isForcingCache = false;
        }
    }
}
