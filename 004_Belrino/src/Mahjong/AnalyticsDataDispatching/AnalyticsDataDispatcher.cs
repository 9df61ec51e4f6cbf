/*
 * Routes gameplay, purchase, ad, navigation and notification analytics to subscribers of its C#
 * events, and starts third-party analytics SDKs. Event-specific Fire methods build args only when
 * a handler exists, stamping a fresh event id and player and device snapshots, then hand a closure
 * to Fire. Fire runs the closure now, appends it to an unbounded level cache, or keeps it in a
 * 30-entry buffer. FireLog flushes both caches before most non-warning logs. Start fetches the
 * advertising id over the Android bridge and, a frame later, initializes AppLovin and Soomla.
 * Queued notification wrappers become events after launch or focus gain.
 */
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.Lambda;
using Amazon.Lambda.Model;
using Amazon.MobileAnalytics.MobileAnalyticsManager;
using Amazon.Runtime;
using Amazon.Runtime.Internal;
using Facebook.Unity;
using GoogleMobileAds.Api.Mediation.AppLovin;
using Soomla;
using Belrino;
using Belrino.Extension;
using Belrino.Mahjong.AnalyticsDataDispatching;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Purchasing;

using Logger = Belrino.Logger;

namespace Belrino.Mahjong.AnalyticsDataDispatching
{
    /// <summary>
    /// A MonoBehaviour, so Unity drives Awake, Start and OnApplicationFocus, and the serialized
    /// references are wired in the scene. The two caches and the notification list belong to each
    /// instance. DidLogThreadDiscrepancy and limitedAdTracking are static and shared by every
    /// instance.
    /// </summary>
    public class AnalyticsDataDispatcher : MonoBehaviour
    {
        /// <summary>
        /// Static, so it outlives this component being destroyed and recreated. Once any instance
        /// has flushed the logger's queued messages, WaitForQueuedLogs in a later instance exits
        /// after its first frame. It is set only after the flush reports success.
        /// </summary>
        static bool DidLogThreadDiscrepancy = false;
        #region Public Properties
        /// <summary>
        /// These six references must be assigned in the inspector, and Awake asserts each one.
        /// gameConfig and userData are also read every time event args are built, so they must stay
        /// valid for the component's whole life.
        /// </summary>
        [SerializeField] GameConfigBehaviour gameConfig;
        [SerializeField] UserDataBehaviour userData;
        [SerializeField] AWSCognitoCredentials awsCredentials;
        [SerializeField] CredentialsObject credentialsObject;
        [SerializeField] AppsFlyerTrackerCallbacks appsFlyerTrackerCallbacks;
        [SerializeField] OnlineLogger onlineLogger;

        /// <summary>
        /// This is a property, not a stored reference, so every read goes through
        /// DataFramework.Instance. GeneratePlayerOther therefore sees whatever handler the
        /// framework holds at that moment, and needs DataFramework.Instance to exist whenever an
        /// event is built.
        /// </summary>
        [SerializeField]
        FBHandler fBHandler { get { return DataFramework.Instance.FBHandler; } }
        /// <summary>
        /// Both are set once in InitMobileAnalytics from the AWS dispatcher's objects. If that
        /// setup throws, both stay null, so code that reads them must handle null.
        /// </summary>
        public MobileAnalyticsManager MobileAnalyticsManager { get; private set; }
        public ClientContext ClientContext { get; private set; }

        #endregion
        #region Private Properties
        private LoggerAnalytics analyticsLogger;

        /// <summary>
        /// Tri-state. Null means unknown: not fetched yet, or an empty answer was passed in. True
        /// or false is the platform's answer. It is public and static, so other code can read it
        /// without a dispatcher reference. It is written by Start on the Google Play path and by
        /// PassIsLimitAdTrackingEnabled.
        /// </summary>
        public static bool? limitedAdTracking;
        /// <summary>
        /// Empty until Start's synchronous fetch or PassGoogleAdId supplies it. GeneratePlayerOther
        /// copies it into events only when it is non-empty, so events built before it arrives carry
        /// no advertising id.
        /// </summary>
        private string adId;
        #endregion

        /// <summary>
        /// Pending notification wrappers. AddNotification fills the list; CheckForNotification
        /// turns each non-null entry into one event and then clears the whole list.
        /// </summary>
        private List<AnalyticsNotificationWrapper> notificationList = new List<AnalyticsNotificationWrapper>();

        /// <summary>
        /// Closures queued with AnalyticsFireMode.LevelCache. The list has no size limit: entries
        /// pile up until FireCachedLevelEvents sends them or ClearCachedLevelEvents drops them.
        /// </summary>
        private List<Action> cachedLevelEvents = new List<Action>();
        /// <summary>
        /// Closures queued with AnalyticsFireMode.GeneralCache. The 30 passed here is only the
        /// starting capacity; the real limit of 30 is enforced in Fire, which drops the oldest
        /// entry when full. Only FireLog empties this queue.
        /// </summary>
        private Queue<Action> generalCachedEvents = new Queue<Action>(30);

        #region Fire Events
        /// <summary>
        /// Each event has a matching Fire method that raises it with args built at call time. A
        /// handler added here receives live events, and also cached ones that are replayed while it
        /// is subscribed.
        /// </summary>
        public event BasicEventHandler FreeHeartRefillUsed;
        public event BasicEventHandler LastLevelWon;
        public event BasicEventHandler ConfigurationReceived;
        public event FocusEventHandler ApplicationFocused;
        public event NetworkChangedEventHandler NetworkChanged;
        public event TournamentStartedSeenEventHandler TournamentStartedSeen;
        public event TournamentEndedSeenEventHandler TournamentEndedSeen;
        public event InitalLoadCompeletedEventHandler InitialLoadCompeleted;
        public event DogEventHandler DogPlaced;
        public event LevelPropertiesEventHandler LevelProperties;
        public event LevelEventHandler LevelStarted;
        public event LevelEventHandler LevelWon;
        public event LevelEventHandler LevelLost;
        public event LevelEventHandler LevelCancelled;
        public event ContinueEventHandler ContinueShown;
        public event ContinueEventHandler ContinueDeclined;
        public event ContinueEventHandler ContinueUsed;
        public event ChallengeEventHandler ChallengeStarted;
        public event ChallengeEventHandler ChallengeClaimed;
        public event ChallengeEventHandler ChallengeProgress;
        public event IAPEventHandler PurchaseCurrencyAttempting;
        public event IAPEventHandler PurchaseCurrencySucceeded;
        public event IAPEventHandler PurchaseCurrencyDuplicated;
        public event IAPEventHandler PurchaseCurrencyValidation;
        public event IAPEventHandler PurchaseCurrencyFailed;
        public event VirtualGoodsHandler ConsumeProductSucceeded;
        public event FTUEStepEventHandler FTUEStepReached;
        public event GiftingEventHandler HeartAsked;
        public event GiftingEventHandler HeartSent;
        public event GiftingEventHandler HeartReceived;
        public event GiftingEventHandler HeartClaimed;
        public event NavigationEventHandler ScreenViewed;
        public event NavigationEventHandler PopupViewed;
        public event NavigationEventHandler ScreenButtonTouched;
        public event LoginEventHandler ThirdPartyLoginAttempting;
        public event LoginEventHandler ThirdPartyLoginSucceeded;
        public event LoginEventHandler ThirdPartyLoginFailed;
        public event LoginEventHandler ThirdPartyLoginCancelled;
        public event FriendInviteEventHandler FBFriendsInvited;
        public event TimeEventHandler SceneLoadingCompleted;
        public event LogEventHandler LogOccured;
        public event AppsFlyerConversionDataEventHandler AppsFlyerConversionDataCollected;
        public event AdEventHandler AdLoading;
        public event AdEventHandler AdLoaded;
        public event AdEventHandler AdFailedToLoad;
        public event AdEventHandler AdShowAttempt;
        public event AdEventHandler AdOpening;
        public event AdEventHandler AdClosed;
        public event AdEventHandler AdLeavingApplication;
        public event AdEventHandler AdRewarded;
        public event ComebackEventHandler ComebackShown;
        public event ComebackEventHandler ComebackClaimed;
        public event ComebackEventHandler ComebackAborted;
        public event FreeGoldAdEventHandler FreeGoldAdTriggered;
        public event FreeGoldAdEventHandler FreeGoldAdRewarded;
        public event FreeGoldAdEventHandler FreeGoldAdNextAdOffered;
        public event UserInputEventHandler UITouched;
        public event UserInputEventHandler TileTouched;
        public event LogicQueueEventHandler QueueStepReached;
        public event ItemReceivedEventHandler ItemReceived;
        public event BasicEventHandler AppRated;
        public event BasicEventHandler PairsVisited;
        public event NotificationEventHandler StartedFromLocalNotification;
        public event NotificationEventHandler StartedFromPushNotification;
        public event NotificationEventHandler EnteredForegroundFromLocalNotification;
        public event NotificationEventHandler EnteredForegroundFromPushNotification;
        public event AssetBundleEventHandler AssetBundleDownloadAttempting;
        public event AssetBundleEventHandler AssetBundleDownloadSuccess;
        public event AssetBundleEventHandler AssetBundleDownloadFail;
        public event OfferEventHandler OfferReceived;
        public event OfferEventHandler OfferShown;
        public event TileSetEventHandler TileSetEventReceived;
        public event TileSetEventHandler TileSetClaimed;
        public event TileSetEventHandler TileSetProgress;
        public event ShareEventHandler SelfieShared;
        public event PowerUpEventHandler PowerUpUsed;
        #endregion

        /// <summary>
        /// Stores the value exactly as given, including null or empty. An empty value makes
        /// GeneratePlayerOther leave the advertising id out of events.
        /// </summary>
        private void PassGoogleAdId(string id)
        {
            adId = id;
        }

        /// <summary>
        /// Receives the limit-ad-tracking answer as text. Null or empty resets the flag to unknown.
        /// Text that bool.TryParse accepts ("true" or "false" in any letter case, surrounding
        /// whitespace allowed) sets it. Anything else, such as "1" or "yes", leaves the previous
        /// value unchanged.
        /// </summary>
        private void PassIsLimitAdTrackingEnabled(string limitAdTrackingString)
        {
            if (limitAdTrackingString.IsNullOrEmpty())
            {
                limitedAdTracking = null;
                return;
            }
            bool limitedAdTrackingBool;
            if (bool.TryParse(limitAdTrackingString, out limitedAdTrackingBool))
                limitedAdTracking = limitedAdTrackingBool;
        }

        /// <summary>
        /// Runs before Start. UnityEngine.Assertions checks are compiled only when UNITY_ASSERTIONS
        /// is defined, as in the editor and development builds. In other builds these lines do
        /// nothing, and a missing reference shows up where it is first used.
        /// </summary>
        private void Awake()
        {
            Assert.IsTrue(gameConfig != null, "gameConfig != null");
            Assert.IsTrue(userData != null, "userData != null");
            Assert.IsTrue(awsCredentials != null, "awsCredentials != null");
            Assert.IsTrue(credentialsObject != null, "credentialsObject != null");
            Assert.IsTrue(appsFlyerTrackerCallbacks != null, "appsFlyerTrackerCallbacks != null");
            Assert.IsTrue(onlineLogger != null, "onlineLogger != null");
        }

        /// <summary>
        /// Builds the AWS mobile analytics dispatcher from the Cognito credentials and the app id
        /// in credentialsObject, then keeps only its manager and client context. Any exception is
        /// queued on the online logger instead of thrown. The rest of Start therefore continues,
        /// and both properties stay null.
        /// </summary>
        private void InitMobileAnalytics()
        {
            try
            {
                var analyticsDataDispatcherAWS = new AnalyticsDataDispatcherAWS(awsCredentials, credentialsObject.Data.MobileAnalyticsAppID, onlineLogger);
                this.MobileAnalyticsManager = analyticsDataDispatcherAWS.AnalyticsManager;
                this.ClientContext = analyticsDataDispatcherAWS.ClientContext;
            }
            catch (Exception e)
            {
                onlineLogger.EnqueueLog(e);
            }
        }

        /// <summary>
        /// Creates the Soomla dispatcher once a Cognito identity exists: at once if the credentials
        /// are ready, otherwise when OnCredentialsReady fires. Removing the handler before adding
        /// it keeps exactly one subscription, even if this runs more than once before the
        /// credentials arrive.
        /// </summary>
        private void InitSoomla()
        {
            if (awsCredentials.CredentialsReady)
                InitSoomlaAsync(null);
            else
            {
                awsCredentials.OnCredentialsReady -= InitSoomlaAsync;
                awsCredentials.OnCredentialsReady += InitSoomlaAsync;
            }

        }

        /// <summary>
        /// The argument is ignored (the ready path passes null); the identity id is read from
        /// awsCredentials.Credentials. Unsubscribing first stops a later OnCredentialsReady from
        /// creating a second Soomla dispatcher. The new object is not stored, so it acts only
        /// through what its constructor sets up.
        /// </summary>
        void InitSoomlaAsync(CognitoAWSCredentials credentials)
        {
            awsCredentials.OnCredentialsReady -= InitSoomlaAsync;
            new AnalyticsDataDispatcherSoomla(awsCredentials.Credentials.GetCachedIdentityId());
        }

        /// <summary>
        /// Unity runs Start as a coroutine because it returns IEnumerator. Everything before the
        /// yield runs in the first frame. LogCrashReports, AppLovin.Initialize and InitSoomla run
        /// one frame later.
        /// </summary>
        private IEnumerator Start()
        {
            // Runs first, so MobileAnalyticsManager and ClientContext are set before the logger
            // and the other dispatchers below are created.
            InitMobileAnalytics();

            // Registers with the shared Logger a logger built around this dispatcher, from this
            // point in startup onward.
            Logger.AddLogger(new LoggerAnalytics(this));

            // These three dispatchers are created and not kept. Each receives only what it needs:
            // the first gets the Cognito credentials, the second nothing, the third the AppsFlyer
            // dev key with its callback object.
            new AnalyticsDataDispatcherFA(awsCredentials);
            new AnalyticsDataDispatcherFB();
            new AnalyticsDataDispatcherAF(credentialsObject.Data.AppsFlyerDevKey, appsFlyerTrackerCallbacks);

            // The ad-id lookup goes through a Java class over Unity's Android bridge. Any
            // exception there, for example when the class or method is unavailable, is logged
            // under AdIdNotFetchable, and startup continues without the id.
            try
            {
                using (var adIdFetcher = new AndroidJavaClass("com.melvolor.mahjongcity.AdIdFetcher"))
                {
                    // On Google Play, the id and the limit-ad-tracking flag are fetched
                    // synchronously and stored at once. Other stores call the Async variants,
                    // which return nothing here. adId and limitedAdTracking then keep their
                    // current values until PassGoogleAdId or PassIsLimitAdTrackingEnabled set
                    // them.
                    if(AndroidStoreHelper.AndroidStore == AndroidStore.GooglePlay)
                    {
                        limitedAdTracking = adIdFetcher.CallStatic<bool>("fetchIsLimitAdTrackingEnabled");
                        this.adId = adIdFetcher.CallStatic<string>("fetchAdId");
                    }
                    else
                    {
                        adIdFetcher.CallStatic("fetchIsLimitAdTrackingEnabledAsync");
                        adIdFetcher.CallStatic("fetchAdIdAsync");
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Log(Logger.LogCode.AdIdNotFetchable, exception.Message, string.Empty);
            }

            // Picks up notifications added around launch. OnApplicationFocus starts further checks
            // each time focus is regained.
            StartCoroutine(CheckForNotification());

            // Runs alongside the rest of Start. It may exit after one frame if another instance
            // has already flushed the queued logs.
            StartCoroutine(WaitForQueuedLogs());

            yield return null;

            LogCrashReports();

            AppLovin.Initialize();

            InitSoomla();
        }

        void LogCrashReports()
        {
        }

        /// <summary>
        /// Waits one frame. Then, unless some instance has already done so, it asks Logger to emit
        /// its queued messages every frame until that call returns true. The flag is set only after
        /// success, so a dispatcher destroyed mid-loop leaves the work to the next instance.
        /// </summary>
        IEnumerator WaitForQueuedLogs()
        {
            yield return null;

            if (DidLogThreadDiscrepancy)
                yield break;

            while(!Logger.LogQueuedMessages())
                 yield return null;

            DidLogThreadDiscrepancy = true;
        }

        #region MONOBEHAVIOUR
        /// <summary>
        /// Reports both gaining and losing focus immediately, without caching. A gain also starts a
        /// new CheckForNotification, so several checks can be waiting at once. Each check clears
        /// the list after processing it, so a wrapper is reported only by the first check that
        /// finds it.
        /// </summary>
        private void OnApplicationFocus(bool focusStatus)
        {
            FireApplicationFocused(new AnalyticsFocusData()
            {
                Focus = focusStatus
            }, AnalyticsFireMode.Instant);

            //wait for valid notification information in Android
            if (focusStatus)
                StartCoroutine(CheckForNotification());

        }

        /// <summary>
        /// Waits half a second of unscaled time, so setting timeScale to zero does not hold it
        /// back. Then it maps each wrapper to AnalyticsNotificationData and raises one of four
        /// notification events, always Instant.
        /// </summary>
        private IEnumerator CheckForNotification()
        {
            yield return new WaitForSecondsRealtime(0.5f);
            // IsNullOrEmpty here is an extension on the list. A null or empty list skips both the
            // loop and the Clear.
            if (notificationList.IsNullOrEmpty() == false)
            {
                foreach (AnalyticsNotificationWrapper notification in notificationList)
                {
                    // Fresh data for each wrapper. Fields not copied below stay at their defaults.
                    AnalyticsNotificationData analyticsNotificationData = new AnalyticsNotificationData();

                    // A null entry raises nothing, but the Clear below still removes it.
                    if (notification != null)
                    {
                        if (!string.IsNullOrEmpty(notification.title))
                        {
                            analyticsNotificationData.Title = notification.title;
                        }

                        // message takes priority, and alert is used only when message is null or
                        // empty. If both are empty, Message stays unset.
                        if (!string.IsNullOrEmpty(notification.message))
                        {
                            analyticsNotificationData.Message = notification.message;
                        }
                        else if (!string.IsNullOrEmpty(notification.alert))//iOS message field is alert :(
                        {
                            analyticsNotificationData.Message = notification.alert;
                        }

                        // Badge is always sent, converted to text, even when no other field was
                        // filled.
                        analyticsNotificationData.Badge = notification.badge.ToString();

                        if (!string.IsNullOrEmpty(notification.fireDate))
                        {
                            analyticsNotificationData.FireDate = notification.fireDate;
                        }

                        // The campaign is read only when the payload object exists and its
                        // campaign is non-empty.
                        if (notification.FbPushPayload != null && !string.IsNullOrEmpty(notification.FbPushPayload.campaign))
                        {
                            analyticsNotificationData.Fb_push_campaign = notification.FbPushPayload.campaign;
                        }

                        // isPush arrives as text. bool.Parse accepts "true" or "false" in any
                        // letter case and throws on anything else, including null. A throw ends
                        // this coroutine before the Clear, so the list keeps its entries.
                        bool isPushNotification = bool.Parse(notification.isPush);

                        //false means it is a local notification
                        if (isPushNotification)
                        {
                            // isOnLaunch splits each kind in two. An app launched by the
                            // notification raises a Started event; an app brought back from the
                            // background raises an EnteredForeground event. The local branch below
                            // does the same.
                            if (notification.isOnLaunch)
                            {
                                FireStartedFromPushNotification(analyticsNotificationData, AnalyticsFireMode.Instant);
                            }
                            else
                            {
                                FireEnteredForegroundFromPushNotification(analyticsNotificationData, AnalyticsFireMode.Instant);
                            }
                        }
                        else
                        {
                            if (notification.isOnLaunch)
                            {
                                FireStartedFromLocalNotification(analyticsNotificationData, AnalyticsFireMode.Instant);
                            }
                            else
                            {
                                FireEnteredForegroundFromLocalNotification(analyticsNotificationData, AnalyticsFireMode.Instant);
                            }
                        }
                    }
                }
                // Runs only after every wrapper has been handled, so later checks do not report
                // these wrappers again.
                notificationList.Clear();
            }
        }
        #endregion

        #region Public Methods
        public void Init()
        {
            Debug.Log("Data Framework initialized!");
        }

        /// <summary>
        /// Appends without checking for duplicates, so adding the same wrapper twice produces two
        /// events. The null guard rebuilds the list if it has been set to null.
        /// </summary>
        public void AddNotification(AnalyticsNotificationWrapper notification)
        {
            if (notificationList == null)
                notificationList = new List<AnalyticsNotificationWrapper>();

            notificationList.Add(notification);
        }

        /// <summary>
        /// Routes every event closure. Instant runs it now. LevelCache appends it to an unbounded
        /// list. GeneralCache keeps at most 30, dropping the oldest: the 31st cached screen view
        /// discards the first one queued. A mode outside these three drops the closure without
        /// running it. Args are built before this call, so a cached event keeps the values from
        /// when it happened, not from when it is flushed.
        /// </summary>
        private void Fire(AnalyticsFireMode mode, Action fireAction)
        {
            switch (mode)
            {
                case AnalyticsFireMode.LevelCache:
                    cachedLevelEvents.Add(fireAction);
                    break;
                case AnalyticsFireMode.GeneralCache:
                    // The count is checked before Enqueue, so it climbs to 30 and stays there. The
                    // dropped event's id was already used up, which leaves a gap in the id
                    // sequence.
                    if (generalCachedEvents.Count == 30)
                        generalCachedEvents.Dequeue();

                    generalCachedEvents.Enqueue(fireAction);
                    break;
                case AnalyticsFireMode.Instant:
                    fireAction();
                    break;
            }
        }

        /// <summary>
        /// Each event-specific Fire method below follows this pattern. When the event has no
        /// handler, no args are built and no event id is used up, because CreateEventArgs advances
        /// the stored id counter.
        /// </summary>
        public void FireApplicationFocused(AnalyticsFocusData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        { 
            if (ApplicationFocused != null)
            {
                FocusEventArgs eventArgs = CreateEventArgs<FocusEventArgs>();
                eventArgs.FocusData = data;

                // The closure reads the event field when it runs. A cached event therefore goes to
                // whoever is subscribed at flush time, and the null check above reflects only the
                // moment of the call.
                Fire(mode, () => ApplicationFocused(eventArgs));
            }
        }

        public void FireNetworkChanged(AnalyticsNetworkData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (NetworkChanged != null)
            {
                NetworkChangedEventArgs eventArgs = CreateEventArgs<NetworkChangedEventArgs>();
                eventArgs.NetworkData = data;

                Fire(mode, () => NetworkChanged(eventArgs));
            }
        }


        public void FireTournamentStartedSeen(AnalyticsTournamentData data, AnalyticsFireMode mode=AnalyticsFireMode.Instant)
        {
            if (TournamentStartedSeen != null)
            {
                TournamentEventArgs eventArgs = CreateEventArgs<TournamentEventArgs>();
                eventArgs.TournamentData = data;

                Fire(mode, () => TournamentStartedSeen(eventArgs));
            }
        }


        public void FireTournamentEndedSeen(AnalyticsTournamentData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (TournamentEndedSeen != null)
            {
                TournamentEventArgs eventArgs = CreateEventArgs<TournamentEventArgs>();
                eventArgs.TournamentData = data;

                Fire(mode, () => TournamentEndedSeen(eventArgs));
            }
        }

        public void FireDogPlaced(AnalyticsDogData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (DogPlaced != null)
            {
                DogEventArgs eventArgs = CreateEventArgs<DogEventArgs>();
                eventArgs.DogData = data;

                Fire(mode, () => DogPlaced(eventArgs));
            }
        }

        public void FireChallengeProgress(AnalyticsChallengeData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (ChallengeProgress != null)
            {
                ChallengeEventArgs eventArgs = CreateEventArgs<ChallengeEventArgs>();
                eventArgs.ChallengeData = data;

                Fire(mode, () => ChallengeProgress(eventArgs));
            }
        }

        public void FireChallengeClaimed(AnalyticsChallengeData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (ChallengeClaimed != null)
            {
                ChallengeEventArgs eventArgs = CreateEventArgs<ChallengeEventArgs>();
                eventArgs.ChallengeData = data;

                Fire(mode, () => ChallengeClaimed(eventArgs));
            }
        }

        public void FireChallengeStarted(AnalyticsChallengeData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (ChallengeStarted != null)
            {
                ChallengeEventArgs eventArgs = CreateEventArgs<ChallengeEventArgs>();
                eventArgs.ChallengeData = data;

                Fire(mode, () => ChallengeStarted(eventArgs));
            }
        }

        /// <summary>
        /// Events with no payload use the base AnalyticsEventArgs, which carries only the player
        /// and version snapshots.
        /// </summary>
        public void FireFreeHeartRefill(AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (FreeHeartRefillUsed != null)
            {
                AnalyticsEventArgs eventArgs = CreateEventArgs<AnalyticsEventArgs>();

                Fire(mode, () => FreeHeartRefillUsed(eventArgs));
            }
        }


        public void FireLastLevelWon(AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (LastLevelWon != null)
            {
                AnalyticsEventArgs eventArgs = CreateEventArgs<AnalyticsEventArgs>();

                Fire(mode, () => LastLevelWon(eventArgs));
            }
        }

        public void FireContinueShown(AnalyticsContinueData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (ContinueShown != null)
            {
                ContinueEventArgs eventArgs = CreateEventArgs<ContinueEventArgs>();
                eventArgs.ContinueData = data;

                Fire(mode, () => ContinueShown(eventArgs));
            }
        }

        public void FireContinueDeclined(AnalyticsContinueData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (ContinueDeclined != null)
            {
                ContinueEventArgs eventArgs = CreateEventArgs<ContinueEventArgs>();
                eventArgs.ContinueData = data;

                Fire(mode, () => ContinueDeclined(eventArgs));
            }
        }

        public void FireContinueUsed(AnalyticsContinueData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (ContinueUsed != null)
            {
                ContinueEventArgs eventArgs = CreateEventArgs<ContinueEventArgs>();
                eventArgs.ContinueData = data;

                Fire(mode, () => ContinueUsed(eventArgs));
            }
        }

        public void FireFTUEStep(AnalyticsFTUEStepData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (FTUEStepReached != null)
            {
                FTUEStepEventArgs eventArgs = CreateEventArgs<FTUEStepEventArgs>();
                eventArgs.FTUEStepData = data;

                Fire(mode, () => FTUEStepReached(eventArgs));
            }
        }

        public void FireLevelProperties(AnalyticsLevelProperties data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (LevelProperties != null)
            {
                LevelPropertiesEventArgs eventArgs = CreateEventArgs<LevelPropertiesEventArgs>();
                eventArgs.LevelProperties = data;

                Fire(mode, () => LevelProperties(eventArgs));
            }
        }

        public void FireLevelStarted(AnalyticsLevelData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (LevelStarted != null)
            {
                LevelEventArgs eventArgs = CreateEventArgs<LevelEventArgs>();
                eventArgs.LevelData = data;

                Fire(mode, () => LevelStarted(eventArgs));
            }
        }

        /// <summary>
        /// Sent Instant by default. It does not flush the level cache, so cached tile touches wait
        /// for FireCachedLevelEvents or a qualifying FireLog.
        /// </summary>
        public void FireLevelWon(AnalyticsLevelData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (LevelWon != null)
            {
                LevelEventArgs eventArgs = CreateEventArgs<LevelEventArgs>();
                eventArgs.LevelData = data;

                Fire(mode, () => LevelWon(eventArgs));
            }
        }

        public void FireConfigurationReceived(AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (ConfigurationReceived != null)
            {
                AnalyticsEventArgs eventArgs = CreateEventArgs<AnalyticsEventArgs>();

                Fire(mode, () => ConfigurationReceived(eventArgs));
            }
        }

        public void FireItemReceived(AnalyticsItemReceivedData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (ItemReceived != null)
            {
                ItemReceivedEventArgs eventArgs = CreateEventArgs<ItemReceivedEventArgs>();
                eventArgs.ItemData = data;

                Fire(mode, () => ItemReceived(eventArgs));
            }
        }

        public void FireLevelLost(AnalyticsLevelData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (LevelLost != null)
            {
                LevelEventArgs eventArgs = CreateEventArgs<LevelEventArgs>();
                eventArgs.LevelData = data;

                Fire(mode, () => LevelLost(eventArgs));
            }
        }

        public void FireLevelCancelled(AnalyticsLevelData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (LevelCancelled != null)
            {
                LevelEventArgs eventArgs = CreateEventArgs<LevelEventArgs>();
                eventArgs.LevelData = data;

                Fire(mode, () => LevelCancelled(eventArgs));
            }
        }

        /// <summary>
        /// The five purchase methods share IAPDataEventArgs and differ only in the event they
        /// raise. All default to Instant, so purchase steps are never held in a cache unless the
        /// caller asks.
        /// </summary>
        public void FirePurchaseCurrencyAttempting(AnalyticsIAPData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (PurchaseCurrencyAttempting != null)
            {
                IAPDataEventArgs eventArgs = CreateEventArgs<IAPDataEventArgs>();
                eventArgs.IapData = data;

                Fire(mode, () => PurchaseCurrencyAttempting(eventArgs));
            }
        }

        public void FirePurchaseCurrencyValidation(AnalyticsIAPData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (PurchaseCurrencyValidation != null)
            {
                IAPDataEventArgs eventArgs = CreateEventArgs<IAPDataEventArgs>();
                eventArgs.IapData = data;

                Fire(mode, () => PurchaseCurrencyValidation(eventArgs));
            }
        }

        public void FirePurchaseCurrencySucceeded(AnalyticsIAPData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (PurchaseCurrencySucceeded != null)
            {
                IAPDataEventArgs eventArgs = CreateEventArgs<IAPDataEventArgs>();
                eventArgs.IapData = data;

                Fire(mode, () => PurchaseCurrencySucceeded(eventArgs));
            }
        }

        public void FirePurchaseCurrencyDuplicated(AnalyticsIAPData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (PurchaseCurrencyDuplicated != null)
            {
                IAPDataEventArgs eventArgs = CreateEventArgs<IAPDataEventArgs>();
                eventArgs.IapData = data;

                Fire(mode, () => PurchaseCurrencyDuplicated(eventArgs));
            }
        }

        public void FirePurchaseCurrencyFailed(AnalyticsIAPData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (PurchaseCurrencyFailed != null)
            {
                IAPDataEventArgs eventArgs = CreateEventArgs<IAPDataEventArgs>();
                eventArgs.IapData = data;

                Fire(mode, () => PurchaseCurrencyFailed(eventArgs));
            }
        }

        public void FireConsumeProductSucceeded(AnalyticsVirtualProductData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (ConsumeProductSucceeded != null)
            {
                VirtualGoodsEventArgs eventArgs = CreateEventArgs<VirtualGoodsEventArgs>();
                eventArgs.VirtualGoodsData = data;

                Fire(mode, () => ConsumeProductSucceeded(eventArgs));
            }
        }

        public void FireHeartAsked(AnalyticsGiftingData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (HeartAsked != null)
            {
                GiftingEventArgs eventArgs = CreateEventArgs<GiftingEventArgs>();
                eventArgs.GiftingData = data;

                Fire(mode, () => HeartAsked(eventArgs));
            }
        }

        public void FireFriendsInvited(AnalyticsFriendInviteData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (FBFriendsInvited != null)
            {
                FriendInviteEventArgs eventArgs = CreateEventArgs<FriendInviteEventArgs>();
                eventArgs.InvitedData = data;

                Fire(mode, () => FBFriendsInvited(eventArgs));
            }
        }

        public void FireHeartSent(AnalyticsGiftingData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (HeartSent != null)
            {
                GiftingEventArgs eventArgs = CreateEventArgs<GiftingEventArgs>();
                eventArgs.GiftingData = data;

                Fire(mode, () => HeartSent(eventArgs));
            }
        }

        public void FireHeartReceived(AnalyticsGiftingData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (HeartReceived != null)
            {
                GiftingEventArgs eventArgs = CreateEventArgs<GiftingEventArgs>();
                eventArgs.GiftingData = data;

                Fire(mode, () => HeartReceived(eventArgs));
            }
        }

        public void FireHeartClaimed(AnalyticsGiftingData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (HeartClaimed != null)
            {
                GiftingEventArgs eventArgs = CreateEventArgs<GiftingEventArgs>();
                eventArgs.GiftingData = data;

                Fire(mode, () => HeartClaimed(eventArgs));
            }
        }

        /// <summary>
        /// Defaults to GeneralCache. Screen views sit in the 30-entry buffer and reach listeners
        /// only when FireLog flushes it, or at once if the caller passes Instant.
        /// </summary>
        public void FireScreenViewed(AnalyticsNavigationData data, AnalyticsFireMode mode = AnalyticsFireMode.GeneralCache)
        {
            if (ScreenViewed != null)
            {
                NavigationEventArgs eventArgs = CreateEventArgs<NavigationEventArgs>();
                eventArgs.NavigationData = data;

                Fire(mode, () => ScreenViewed(eventArgs));
            }
        }

        public void FirePopupViewed(AnalyticsNavigationData data, AnalyticsFireMode mode = AnalyticsFireMode.GeneralCache)
        {
            if (PopupViewed != null)
            {
                NavigationEventArgs eventArgs = CreateEventArgs<NavigationEventArgs>();

                eventArgs.NavigationData = data;

                Fire(mode, () => PopupViewed(eventArgs));
            }
        }

        /// <summary>
        /// Button touches share the general buffer with screen views, popup views and UI touches.
        /// Heavy input can push older navigation entries out of the 30 slots before a flush.
        /// </summary>
        public void FireScreenButtonTouched(AnalyticsNavigationData data, AnalyticsFireMode mode = AnalyticsFireMode.GeneralCache)
        {
            if (ScreenButtonTouched != null)
            {
                NavigationEventArgs eventArgs = CreateEventArgs<NavigationEventArgs>();

                eventArgs.NavigationData = data;

                Fire(mode, () => ScreenButtonTouched(eventArgs));
            }
        }

        public void FireThirdPartyLoginAttempting(AnalyticsLoginData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (ThirdPartyLoginAttempting != null)
            {
                LoginEventArgs eventArgs = CreateEventArgs<LoginEventArgs>();
                eventArgs.LoginData = data;

                Fire(mode, () => ThirdPartyLoginAttempting(eventArgs));
            }
        }

        public void FireThirdPartyLoginSucceeded(AnalyticsLoginData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (ThirdPartyLoginSucceeded != null)
            {
                LoginEventArgs eventArgs = CreateEventArgs<LoginEventArgs>();
                eventArgs.LoginData = data;

                Fire(mode, () => ThirdPartyLoginSucceeded(eventArgs));
            }
        }

        public void FireThirdPartyLoginFailed(AnalyticsLoginData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (ThirdPartyLoginFailed != null)
            {
                LoginEventArgs eventArgs = CreateEventArgs<LoginEventArgs>();
                eventArgs.LoginData = data;

                Fire(mode, () => ThirdPartyLoginFailed(eventArgs));
            }
        }

        public void FireThirdPartyLoginCancelled(AnalyticsLoginData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (ThirdPartyLoginCancelled != null)
            {
                LoginEventArgs eventArgs = CreateEventArgs<LoginEventArgs>();
                eventArgs.LoginData = data;

                Fire(mode, () => ThirdPartyLoginCancelled(eventArgs));
            }
        }

        public void FireSceneLoadingCompleted(AnalyticsSceneLoadingData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (SceneLoadingCompleted != null)
            {
                TimeEventArgs eventArgs = CreateEventArgs<TimeEventArgs>();
                eventArgs.TimeData = data;

                Fire(mode, () => SceneLoadingCompleted(eventArgs));
            }
        }

        public void FireInitialLoadCompleted(AnalyticsInitialLoadData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (InitialLoadCompeleted != null)
            {
                InitialLoadEventArgs eventArgs = CreateEventArgs<InitialLoadEventArgs>();

                eventArgs.InitialData = data;
                
                Fire(mode, () => InitialLoadCompeleted(eventArgs));
            }
        }

        /// <summary>
        /// The cache flush below runs even when LogOccured has no handler, and level events go out
        /// before general ones. The log itself follows mode. A log stored with a caching mode, when
        /// replayed later, raises LogOccured directly and does not trigger another flush.
        /// </summary>
        public void FireLog(AnalyticsLogData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            // Any log that is not a warning and not positioned under "Belrino.AdMob" flushes both
            // caches before the log itself is sent, so the touches and navigation leading up to an
            // error reach the listeners ahead of it. Warnings and ad-library logs leave the caches
            // untouched. LogPosition must not be null here or StartsWith throws.
            if (data.LogType != LogType.Warning.ToString() && !data.LogPosition.StartsWith("Belrino.AdMob"))
            {
                FireCachedLevelEvents();
                FireCachedGeneralEvents();
            }

            if (LogOccured != null)
            {
                LogEventArgs eventArgs = CreateEventArgs<LogEventArgs>();

                eventArgs.LogData = data;

                Fire(mode, () => LogOccured(eventArgs));
            }
        }
        public void FireAppsFlyerConversionDataCollected(AppsFlyerConversionData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (AppsFlyerConversionDataCollected != null)
            {
                AppsFlyerConversionDataEventArgs eventArgs = CreateEventArgs<AppsFlyerConversionDataEventArgs>();

                eventArgs.AppsFlyerConversionData = data;

                Fire(mode, () => AppsFlyerConversionDataCollected(eventArgs));
            }
        }


        public void FireOfferShown(AnalyticsOfferData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (OfferShown != null)
            {
                OfferEventArgs eventArgs = CreateEventArgs<OfferEventArgs>();
                eventArgs.OfferData = data;

                Fire(mode, () => OfferShown(eventArgs));
            }
        }

        public void FireTileSetProgress(AnalyticsTileSetData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (TileSetProgress != null)
            {
                TileSetEventArgs eventArgs = CreateEventArgs<TileSetEventArgs>();
                eventArgs.TileSetData = data;
                Fire(mode, () => TileSetProgress(eventArgs));
            }
        }

        public void FireTileSetClaimed(AnalyticsTileSetData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (TileSetClaimed != null)
            {
                TileSetEventArgs eventArgs = CreateEventArgs<TileSetEventArgs>();
                eventArgs.TileSetData = data;
                Fire(mode, () => TileSetClaimed(eventArgs));
            }
        }

        public void FireTileSetEventReceived(AnalyticsTileSetData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (TileSetEventReceived != null)
            {
                TileSetEventArgs eventArgs = CreateEventArgs<TileSetEventArgs>();
                eventArgs.TileSetData = data;
                Fire(mode, () => TileSetEventReceived(eventArgs));
            }
        }

        /// <summary>
        /// The eight ad lifecycle methods share AdEventArgs and all default to Instant.
        /// </summary>
        public void FireAdLoading(AnalyticsAdData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (AdLoading != null)
            {
                AdEventArgs eventArgs = CreateEventArgs<AdEventArgs>();
                eventArgs.AnalyticsAdData = data;

                Fire(mode, () => AdLoading(eventArgs));
            }
        }

        public void FireAdShowAttempt(AnalyticsAdData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (AdShowAttempt != null)
            {
                AdEventArgs eventArgs = CreateEventArgs<AdEventArgs>();
                eventArgs.AnalyticsAdData = data;

                Fire(mode, () => AdShowAttempt(eventArgs));
            }
        }

        public void FireAdClosed(AnalyticsAdData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (AdClosed != null)
            {
                AdEventArgs eventArgs = CreateEventArgs<AdEventArgs>();
                eventArgs.AnalyticsAdData = data;

                Fire(mode, () => AdClosed(eventArgs));
            }
        }

        public void FireAdFailedToLoad(AnalyticsAdData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (AdFailedToLoad != null)
            {
                AdEventArgs eventArgs = CreateEventArgs<AdEventArgs>();
                eventArgs.AnalyticsAdData = data;

                Fire(mode, () => AdFailedToLoad(eventArgs));
            }
        }

        public void FireAdLeavingApplication(AnalyticsAdData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (AdLeavingApplication != null)
            {
                AdEventArgs eventArgs = CreateEventArgs<AdEventArgs>();
                eventArgs.AnalyticsAdData = data;

                Fire(mode, () => AdLeavingApplication(eventArgs));
            }
        }

        public void FireAdRewarded(AnalyticsAdData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (AdRewarded != null)
            {
                AdEventArgs eventArgs = CreateEventArgs<AdEventArgs>();
                eventArgs.AnalyticsAdData = data;

                Fire(mode, () => AdRewarded(eventArgs));
            }
        }

        public void FireAdLoaded(AnalyticsAdData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (AdLoaded != null)
            {
                AdEventArgs eventArgs = CreateEventArgs<AdEventArgs>();
                eventArgs.AnalyticsAdData = data;

                Fire(mode, () => AdLoaded(eventArgs));
            }
        }

        public void FireAdOpening(AnalyticsAdData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (AdOpening != null)
            {
                AdEventArgs eventArgs = CreateEventArgs<AdEventArgs>();
                eventArgs.AnalyticsAdData = data;

                Fire(mode, () => AdOpening(eventArgs));
            }
        }

        /// <summary>
        /// Raises ComebackAborted; the Daily prefix exists only in the method names.
        /// </summary>
        public void FireDailyComebackAborted(AnalyticsComebackData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (ComebackAborted != null)
            {
                ComebackEventArgs eventArgs = CreateEventArgs<ComebackEventArgs>();
                eventArgs.AnalyticsComebackData = data;

                Fire(mode, () => ComebackAborted(eventArgs));
            }
        }

        public void FireDailyComebackClaimed(AnalyticsComebackData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (ComebackClaimed != null)
            {
                ComebackEventArgs eventArgs = CreateEventArgs<ComebackEventArgs>();
                eventArgs.AnalyticsComebackData = data;

                Fire(mode, () => ComebackClaimed(eventArgs));
            }
        }

        public void FireDailyComebackShown(AnalyticsComebackData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (ComebackShown != null)
            {
                ComebackEventArgs eventArgs = CreateEventArgs<ComebackEventArgs>();
                eventArgs.AnalyticsComebackData = data;

                Fire(mode, () => ComebackShown(eventArgs));
            }
        }

        public void FireFreeGoldAdNextAdOffered(AnalyticsFreeGoldAdData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (FreeGoldAdNextAdOffered != null)
            {
                FreeGoldAdEventArgs eventArgs = CreateEventArgs<FreeGoldAdEventArgs>();
                eventArgs.AnalyticsFreegoldAdData = data;

                Fire(mode, () => FreeGoldAdNextAdOffered(eventArgs));

            }
        }

        public void FireFreeGoldAdRewarded(AnalyticsFreeGoldAdData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (FreeGoldAdRewarded != null)
            {
                FreeGoldAdEventArgs eventArgs = CreateEventArgs<FreeGoldAdEventArgs>();
                eventArgs.AnalyticsFreegoldAdData = data;

                Fire(mode, () => FreeGoldAdRewarded(eventArgs));

            }
        }

        public void FireFreeGoldAdTriggered(AnalyticsFreeGoldAdData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (FreeGoldAdTriggered != null)
            {
                FreeGoldAdEventArgs eventArgs = CreateEventArgs<FreeGoldAdEventArgs>();
                eventArgs.AnalyticsFreegoldAdData = data;

                Fire(mode, () => FreeGoldAdTriggered(eventArgs));

            }
        }
        public void FireLogicQueueEvent(AnalyticsLogicQueueData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (QueueStepReached != null)
            {
                LogicQueueEventArgs eventArgs = CreateEventArgs<LogicQueueEventArgs>();
                eventArgs.LogicQueueData = data;

                Fire(mode, () => QueueStepReached(eventArgs));
            }
        }

        /// <summary>
        /// Defaults to GeneralCache. UI touches share the 30-entry buffer with navigation events
        /// until a log triggers a flush.
        /// </summary>
        public void FireUITouched(AnalyticsUserInputData data, AnalyticsFireMode mode = AnalyticsFireMode.GeneralCache)
        {
            if (UITouched != null)
            {
                UserInputEventArgs eventArgs = CreateEventArgs<UserInputEventArgs>();
                eventArgs.UserInputData = data;

                Fire(mode, ()=>UITouched(eventArgs));
            }
        }

        /// <summary>
        /// Defaults to LevelCache, the unbounded list. Every tile touch is kept until
        /// FireCachedLevelEvents sends it or ClearCachedLevelEvents discards it. For example, 200
        /// touches in one level mean 200 stored closures and 200 used-up event ids.
        /// </summary>
        public void FireTileTouched(AnalyticsUserInputData data, AnalyticsFireMode mode = AnalyticsFireMode.LevelCache)
        {
            if (TileTouched != null)
            {
                UserInputEventArgs eventArgs = CreateEventArgs<UserInputEventArgs>();
                eventArgs.UserInputData = data;
                Fire(mode, () => TileTouched(eventArgs));
            }
        }

        /// <summary>
        /// CheckForNotification calls this for app launches from a local notification.
        /// </summary>
        public void FireStartedFromLocalNotification(AnalyticsNotificationData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (StartedFromLocalNotification != null)
            {
                NotificationEventArgs eventArgs = CreateEventArgs<NotificationEventArgs>();

                eventArgs.NotificationData = data;

                Fire(mode, () => StartedFromLocalNotification(eventArgs));
            }
        }

        public void FireStartedFromPushNotification(AnalyticsNotificationData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (StartedFromPushNotification != null)
            {
                NotificationEventArgs eventArgs = CreateEventArgs<NotificationEventArgs>();

                eventArgs.NotificationData = data;

                Fire(mode, () => StartedFromPushNotification(eventArgs));
            }
        }

        public void FireEnteredForegroundFromLocalNotification(AnalyticsNotificationData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (EnteredForegroundFromLocalNotification != null)
            {
                NotificationEventArgs eventArgs = CreateEventArgs<NotificationEventArgs>();

                eventArgs.NotificationData = data;

                Fire(mode, () => EnteredForegroundFromLocalNotification(eventArgs));
            }
        }

        public void FireEnteredForegroundFromPushNotification(AnalyticsNotificationData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (EnteredForegroundFromPushNotification != null)
            {
                NotificationEventArgs eventArgs = CreateEventArgs<NotificationEventArgs>();

                eventArgs.NotificationData = data;

                Fire(mode, () => EnteredForegroundFromPushNotification(eventArgs));
            }
        }

        public void FireAssetBundleDownloadAttempting(AnalyticsAssetBundleData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (AssetBundleDownloadAttempting != null)
            {
                AssetBundleEventArgs eventArgs = CreateEventArgs<AssetBundleEventArgs>();
                eventArgs.AssetBundleData = data;

                Fire(mode, () => AssetBundleDownloadAttempting(eventArgs));
            }
        }

        public void FireAssetBundleDownloadSuccess(AnalyticsAssetBundleData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (AssetBundleDownloadSuccess != null)
            {
                AssetBundleEventArgs eventArgs = CreateEventArgs<AssetBundleEventArgs>();
                eventArgs.AssetBundleData = data;

                Fire(mode, () => AssetBundleDownloadSuccess(eventArgs));
            }
        }

        public void FireAssetBundleDownloadFail(AnalyticsAssetBundleData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (AssetBundleDownloadFail != null)
            {
                AssetBundleEventArgs eventArgs = CreateEventArgs<AssetBundleEventArgs>();
                eventArgs.AssetBundleData = data;

                Fire(mode, () => AssetBundleDownloadFail(eventArgs));
            }
        }

        public void FireOfferReceived(AnalyticsOfferData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (OfferReceived != null)
            {
                OfferEventArgs eventArgs = CreateEventArgs<OfferEventArgs>();
                eventArgs.OfferData = data;

                Fire(mode, () => OfferReceived(eventArgs));
            }
        }

        public void FireSelfieShared(AnalyticsShareData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (SelfieShared != null)
            {
                ShareEventArgs eventArgs = CreateEventArgs<ShareEventArgs>();
                eventArgs.ShareData = data;

                Fire(mode, () => SelfieShared(eventArgs));
            }
        }

        public void FirePowerUpUsed(AnalyticsPowerUpData data, AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (PowerUpUsed != null)
            {
                PowerUpEventArgs eventArgs = CreateEventArgs<PowerUpEventArgs>();
                eventArgs.PowerUpData = data;

                Fire(mode, () => PowerUpUsed(eventArgs));
            }
        }


        /// <summary>
        /// Discards pending level closures without running them; their event ids were already used
        /// up when they were cached. The general buffer has no public clear.
        /// </summary>
        public void ClearCachedLevelEvents()
        {
            cachedLevelEvents.Clear();
        }

        /// <summary>
        /// Copies the list and clears it before invoking. A handler that caches another level event
        /// during replay then adds it to the emptied list for the next flush, instead of changing
        /// the list being walked. Events run oldest first.
        /// </summary>
        public void FireCachedLevelEvents()
        {
            List<Action> clonedEventList = new List<Action>();

            cachedLevelEvents.ForEach(e => clonedEventList.Add(e));

            ClearCachedLevelEvents();

            clonedEventList.ForEach(e => e());
        }

        /// <summary>
        /// Drains the queue into a list first, oldest first, then invokes each entry. An event
        /// queued by a handler during replay stays queued for the next flush. Because this method
        /// is private, only FireLog empties the general buffer.
        /// </summary>
        void FireCachedGeneralEvents()
        {
            List<Action> clonedEventList = new List<Action>();

            while (generalCachedEvents.Any())
            {
                clonedEventList.Add(generalCachedEvents.Dequeue());
            }
            clonedEventList.ForEach(e => e());
        }

        public void FireAppRated(AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (AppRated != null)
            {
                AnalyticsEventArgs eventArgs = CreateEventArgs<AnalyticsEventArgs>();

                Fire(mode, () => AppRated(eventArgs));
            }
        }

        public void FirePairsVisited(AnalyticsFireMode mode = AnalyticsFireMode.Instant)
        {
            if (PairsVisited != null)
            {
                AnalyticsEventArgs eventArgs = CreateEventArgs<AnalyticsEventArgs>();

                Fire(mode, () => PairsVisited(eventArgs));
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Builds the args for each Fire method and stamps four snapshots taken now.
        /// Activator.CreateInstance&lt;T&gt; needs a public parameterless constructor, and the
        /// constraint has no new(), so this is checked at run time, not compile time. Version data
        /// is built last, so if an earlier builder throws, no event id is used up.
        /// </summary>
        private T CreateEventArgs<T>() where T : AnalyticsEventArgs
        {
            T eventArgs = Activator.CreateInstance<T>();
            eventArgs.PlayerInventoryData = GeneratePlayerInventory();
            eventArgs.PlayerProgressData = GeneratePlayerProgress();
            eventArgs.PlayerOtherData = GeneratePlayerOther();
            eventArgs.VersionData = GenerateVersionData();
            return eventArgs;
        }

        /// <summary>
        /// NullReferenceExceptions while reading userData.Consumables are swallowed, and unread
        /// fields keep their defaults. If Gold was read before the failure, it stays set. Other
        /// exception types still propagate.
        /// </summary>
        private AnalyticsPlayerInventoryData GeneratePlayerInventory()
        {
            AnalyticsPlayerInventoryData data = new AnalyticsPlayerInventoryData();
            try
            {
                data.GoldAmount = userData.Consumables.Gold;
                data.HeartAmount = userData.Consumables.Hearts;
            }
            catch (NullReferenceException)
            {
            }
            return data;
        }

        /// <summary>
        /// No null guard here: userData.Progress and gameConfig.Worlds must be set before any event
        /// args are built.
        /// </summary>
        private AnalyticsPlayerProgressData GeneratePlayerProgress()
        {
            return new AnalyticsPlayerProgressData()
            {
                ProgressAbsoluteLevel = gameConfig.Worlds.GetAbsoluteLevelIndex(userData.Progress.Max)
            };
        }

        /// <summary>
        /// Public helper that callers use to fill tile-set payloads. additionalButterflies lets a
        /// caller report butterflies not yet stored in userData.
        /// </summary>
        public AnalyticsTileSetData GenerateTileSetData(int additionalButterflies = 0)
        {
            AnalyticsTileSetData data = new AnalyticsTileSetData();

            // A negative eventID marks no active event; the data then comes back with every field
            // at its default.
            if (gameConfig.TileSetEventConfiguration.EventWrapper.eventID >= 0)
            {
                // Progress counts only when the player's stored event id matches the configured
                // one; a count left over from an earlier event reports 0. Example: stored id 4,
                // configured 5, count 12, additional 3 gives 0. With both ids at 5, the same
                // numbers give 15.
                bool tileSetEventStarted = userData.Progress.TileSetEvent.ButterflyEventId == gameConfig.TileSetEventConfiguration.EventWrapper.eventID;

                data.TileSetEventId = gameConfig.TileSetEventConfiguration.EventWrapper.eventID;
                data.TileSetId = gameConfig.TileSetEventConfiguration.EventWrapper.tileSetID;
                data.TileSetButterflyProgress = tileSetEventStarted ? (userData.Progress.TileSetEvent.ButterflyCount + additionalButterflies) : 0;
                data.TileSetButterflyGoal = gameConfig.TileSetEventConfiguration.EventWrapper.butterflyAmount;
            }

            return data;
        }

        /// <summary>
        /// GetAndIncreaseEventId advances the player's event counter on every call, so each args
        /// instance gets a new id. Events later dropped from the general buffer or cleared from the
        /// level cache leave gaps in the sequence.
        /// </summary>
        private AnalyticsVersionData GenerateVersionData()
        {
            return new AnalyticsVersionData()
            {
                EventApplicationVersion = Application.version,
                EventId = userData.GetAndIncreaseEventId().ToString()
            };
        }

        /// <summary>
        /// Collects identity and device fields when the args are built. Optional ids are set only
        /// when available, so a missing one keeps its default rather than an empty string.
        /// </summary>
        private AnalyticsPlayerOtherData GeneratePlayerOther()
        {
            AnalyticsPlayerOtherData data = new AnalyticsPlayerOtherData();

            // zzz gives the local UTC offset with sign, hours and minutes, such as "+02:00". The
            // timestamp is local time, and FFF drops trailing zeros, so 250 ms prints as ".25".
            data.CurrentTimezone = DateTime.Now.ToString("zzz");
            data.LocalTimestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.FFF");

            data.Store = AWSCognitoLambda.GetStoreType().ToString();

            // FacebookId is set only when the handler has a current user, and reading fBHandler
            // needs DataFramework.Instance.
            if (fBHandler.Me != null)
            {
                data.FacebookId = fBHandler.Me.FacebookID;
            }

            // Uses Unity's Social API: the local user id is added only once that user is
            // authenticated.
            if (Social.localUser.authenticated)
            {
                data.SocialId = Social.localUser.id;
            }

            data.DeviceInfo = SystemInfo.deviceModel;

            // Always set to whatever the AppsFlyer SDK returns, with no empty check.
            data.AppsFlyerUID = AppsFlyer.getAppsFlyerId();

            if (!string.IsNullOrEmpty(adId))
                data.AdvertizingId = adId;

            // Experiment and variant ids are checked separately, so either can be sent without the
            // other.
            if (!string.IsNullOrEmpty(gameConfig.ExperimentConfiguration.ExperimentId))
                data.ExperimentId = gameConfig.ExperimentConfiguration.ExperimentId;

            if (!string.IsNullOrEmpty(gameConfig.ExperimentConfiguration.VariantId))
                data.ExperimentVariantId = gameConfig.ExperimentConfiguration.VariantId;

            if (!string.IsNullOrEmpty(gameConfig.GameConfiguration.myLinkedCognitoId))
                data.LinkedCognitoId = gameConfig.GameConfiguration.myLinkedCognitoId;
            
            return data;
        }
        #endregion
    }

}
