/*
 * Forwards the game's analytics events to the AWS Mobile Analytics SDK. The constructor gets or
 * creates the shared MobileAnalyticsManager, sends SDK errors to the online logger, and subscribes
 * one handler to each event of the framework's AnalyticsDataDispatcher. Each handler gives its
 * event a fixed type name and calls GetCustomEvent. That method returns null for types listed in
 * the server game configuration's filter. Otherwise it copies every non-null entry of five data
 * groups into metrics or length-capped attributes, and RecordEvent skips the null that filtering
 * returns. Successful real purchases also produce a monetization event, and focus changes pause or
 * resume the SDK session.
 */
using Amazon.MobileAnalytics.MobileAnalyticsManager;
using Amazon.Runtime;
using UnityEngine;

namespace Belrino.Mahjong.AnalyticsDataDispatching
{
  public class AnalyticsDataDispatcherAWS
  {
    /// <summary>
    /// Needs DataFramework.Instance and its AnalyticsDataDispatcher to exist already, because
    /// RegisterOnEvents reads them through the static Analytics property at the end of
    /// construction.
    /// </summary>
    public AnalyticsDataDispatcherAWS(AWSCognitoCredentials AwsCredentials, string awsAnalyticsAppId,
      OnlineLogger onlineLogger)
    {
      Debug.Log("AnalyticsDataDispatcherAWS()");

      this.onlineLogger = onlineLogger;

      // AllowUseDataNetwork lets the SDK upload events over a mobile data connection as well as
      // Wi-Fi.
      var config = new MobileAnalyticsManager.MobileAnalyticsManagerConfig
      {
        SessionTimeout = 60,
        AllowUseDataNetwork = true
      };

      // GetOrCreateInstance hands back the manager already made for this app id if there is one,
      // so two dispatchers with the same id share one session.
      AnalyticsManager = MobileAnalyticsManager.GetOrCreateInstance(awsAnalyticsAppId, AwsCredentials.Credentials,
        AWSConfiguration.Region, config);

      AnalyticsManager.MobileAnalyticsErrorEvent += OnMobileAnalyticsErrorEvent;
      // Built from the same app id and only exposed through the ClientContext property; nothing in
      // this class reads it.
      ClientContext = new Amazon.Runtime.Internal.ClientContext(awsAnalyticsAppId);

      // Runs last because every handler uses AnalyticsManager, which must be assigned before any
      // event can arrive.
      RegisterOnEvents();
    }

    /// <summary>
    /// Upper bound on attribute string length; ProcessEventData keeps only the first 200
    /// characters, so a 250-character value is cut to 200 and a 50-character one is sent whole.
    /// </summary>
    public const int MaxAttributeLength = 200;

    /// <summary>
    /// Read from the DataFramework singleton on every access rather than cached, so it always
    /// reflects the current instance.
    /// </summary>
    private static AnalyticsDataDispatcher Analytics
    {
      get { return DataFramework.Instance.AnalyticsDataDispatcher; }
    }

    private readonly OnlineLogger onlineLogger;

    /// <summary>
    /// Null means no filtering: until the framework and its game configuration exist, every event
    /// type is sent.
    /// </summary>
    private static System.Collections.Generic.List<string> FilteredEvents
    {
      get
      {
        return DataFramework.IsNull || DataFramework.Instance.GameConfig == null ||
               DataFramework.Instance.GameConfig.GameConfiguration == null
          ? null
          : DataFramework.Instance.GameConfig.GameConfiguration.filteredMobileAnalyticEvents;
      }
    }

    public MobileAnalyticsManager AnalyticsManager { get; private set; }

    public Amazon.Runtime.Internal.ClientContext ClientContext { get; private set; }

    #region OnMobileAnalyticsError

    /// <summary>
    /// Turns an SDK error into a JSON log entry with class, message, converted exception and the
    /// number of events that could not be delivered, and queues it on the online logger.
    /// </summary>
    private void OnMobileAnalyticsErrorEvent(object sender,
      MobileAnalyticsManager.MobileAnalyticsErrorEventArgs e)
    {
      var data = new LitJson.JsonData();

      data["className"] = e.ClassName;
      data["errorMessage"] = e.ErrorMessage;
      data["exception"] = OnlineLogger.ConvertExceptionToJsonData(e.Exception);
      data["undeliveredEventsCount"] = e.UndeliveredEvents.Count;

      onlineLogger.EnqueueLog(data);
    }

    #endregion

    #region registration

    /// <summary>
    /// Each line adds one handler to the shared dispatcher's event. Nothing here removes them, so
    /// the event source keeps this object reachable for as long as the source lives.
    /// </summary>
    private void RegisterOnEvents()
    {
      Analytics.ApplicationFocused += OnApplicationFocus;
      Analytics.NetworkChanged += OnNetworkChanged;

      Analytics.InitialLoadCompeleted += OnInitialLoadCompleted;
      Analytics.DogPlaced += OnDogPlaced;
      Analytics.FreeHeartRefillUsed += OnFreeHeartRefillUsed;
      Analytics.LastLevelWon += OnLastLevelWon;
      Analytics.ConfigurationReceived += OnConfigurationReceived;
      Analytics.PairsVisited += OnPairsVisited;

      Analytics.LevelProperties += OnLevelProperties;
      Analytics.LevelStarted += OnLevelStarted;
      Analytics.LevelWon += OnLevelWon;
      Analytics.LevelLost += OnLevelLost;
      Analytics.LevelCancelled += OnLevelCancelled;

      Analytics.PurchaseCurrencyAttempting += OnPurchaseCurrencyAttempt;
      Analytics.PurchaseCurrencyValidation += OnPurchaseCurrencyValidation;
      Analytics.PurchaseCurrencySucceeded += OnPurchaseCurrencySucceeded;
      Analytics.PurchaseCurrencyDuplicated += OnPurchaseCurrencyDuplicated;
      Analytics.PurchaseCurrencyFailed += OnPurchaseCurrencyFailed;
      Analytics.ConsumeProductSucceeded += OnConsumeProductSucceeded;

      Analytics.FTUEStepReached += OnFTUEStepReached;

      Analytics.TournamentStartedSeen += OnTournamentStartedSeen;
      Analytics.TournamentEndedSeen += OnTournamentEndedSeen;

      Analytics.HeartAsked += OnAskedHeart;
      Analytics.HeartSent += OnSendHeart;
      Analytics.HeartReceived += OnReceivedHeart;
      Analytics.HeartClaimed += OnClaimedHeart;

      Analytics.AssetBundleDownloadAttempting += OnAssetBundleDownloadAttempting;
      Analytics.AssetBundleDownloadSuccess += OnAssetBundleDownloadSuccess;
      Analytics.AssetBundleDownloadFail += OnAssetBundleDownloadFail;

      Analytics.ScreenViewed += OnViewedScreen;
      Analytics.PopupViewed += OnViewedPopup;
      Analytics.ScreenButtonTouched += OnTouchedScreenButton;

      Analytics.ThirdPartyLoginAttempting += OnThirdPartyLoginAttempt;
      Analytics.ThirdPartyLoginSucceeded += OnThirdPartyLoginSuceeded;
      Analytics.ThirdPartyLoginFailed += OnThirdPartyLoginFailed;
      Analytics.ThirdPartyLoginCancelled += OnThirdPartyLoginCancelled;
      Analytics.FBFriendsInvited += OnFriendsInvited;

      Analytics.SceneLoadingCompleted += OnSceneLoadingCompleted;

      Analytics.LogOccured += OnLogOccured;

      Analytics.AppsFlyerConversionDataCollected += OnAppsFlyerConversionDataCollected;

      Analytics.AdLoading += OnAdLoading;
      Analytics.AdLoaded += OnAdLoaded;
      Analytics.AdFailedToLoad += OnAdFailedToLoad;
      Analytics.AdShowAttempt += OnAdShowAttempt;
      Analytics.AdOpening += OnAdOpening;
      Analytics.AdClosed += OnAdClosed;
      Analytics.AdLeavingApplication += OnAdLeavingApplication;
      Analytics.AdRewarded += OnAdRewarded;

      Analytics.UITouched += OnUITouched;
      Analytics.TileTouched += OnTileTouched;

      Analytics.FreeGoldAdTriggered += OnFreeGoldAdTriggered;
      Analytics.FreeGoldAdRewarded += OnFreeGoldAdRewarded;
      Analytics.FreeGoldAdNextAdOffered += OnFreeGoldAdNextAdOffered;

      Analytics.ComebackShown += OnComebackShown;
      Analytics.ComebackAborted += OnComebackAborted;
      Analytics.ComebackClaimed += OnComebackClaimed;

      Analytics.AppRated += OnAppRated;

      Analytics.QueueStepReached += OnQueueStepReached;
      Analytics.ItemReceived += OnItemReceived;

      Analytics.StartedFromLocalNotification += OnStartedFromLocalNotification;
      Analytics.StartedFromPushNotification += OnStartedFromPushNotification;
      Analytics.EnteredForegroundFromLocalNotification += OnEnteredForegroundFromLocalNotification;
      Analytics.EnteredForegroundFromPushNotification += OnEnteredForegroundFromPushNotification;

      Analytics.OfferShown += OnOfferShown;
      Analytics.OfferReceived += OnOfferReceived;

      Analytics.SelfieShared += OnSelfieShared;

      Analytics.TileSetClaimed += OnTileSetClaimed;
      Analytics.TileSetEventReceived += OnTileSetEventReceived;
      Analytics.TileSetProgress += OnTileSetProgress;

      Analytics.PowerUpUsed += OnPowerUpUsed;

      Analytics.ChallengeStarted += OnChallengeStarted;
      Analytics.ChallengeProgress += OnChallengeProgress;
      Analytics.ChallengeClaimed += OnChallengeClaimed;

      Analytics.ContinueUsed += OnContinueUsed;
      Analytics.ContinueShown += OnContinueShown;
      Analytics.ContinueDeclined += OnContinueDeclined;
    }

    #endregion

    /// <summary>
    /// The focus event is recorded before the session is paused or resumed. A null Focus records
    /// the event but leaves the session state unchanged.
    /// </summary>
    private void OnApplicationFocus(FocusEventArgs e)
    {
      RecordEvent(GetCustomEvent("ApplicationFocus", e));
      if (e.FocusData.Focus.HasValue)
      {
        if (e.FocusData.Focus.Value)
        {
          AnalyticsManager.ResumeSession();
        }
        else
        {
          AnalyticsManager.PauseSession();
        }
      }
    }


    /// <summary>
    /// A null event means GetCustomEvent or GetIAPEvent filtered the type out, so nothing is sent.
    /// </summary>
    private void RecordEvent(CustomEvent customEvent)
    {
      if (customEvent != null)
      {
        AnalyticsManager.RecordEvent(customEvent);
      }
    }

    /// <summary>
    /// The filter is checked before any work. If "LevelWon" is in filteredMobileAnalyticEvents,
    /// this returns null and OnLevelWon sends nothing. Otherwise the event collects the entries of
    /// the event, inventory, other-player, progress and version data in that order.
    /// </summary>
    private static CustomEvent GetCustomEvent(string eventType, AnalyticsEventArgs e)
    {
      var filteredEvents = FilteredEvents;
      if (filteredEvents != null && filteredEvents.Contains(eventType))
      {
        return null;
      }
      var customEvent = new CustomEvent(eventType);

      ProcessEventData(customEvent, e.EventData);
      ProcessEventData(customEvent, e.PlayerInventoryData);
      ProcessEventData(customEvent, e.PlayerOtherData);
      ProcessEventData(customEvent, e.PlayerProgressData);
      ProcessEventData(customEvent, e.VersionData);

      return customEvent;
    }

    /// <summary>
    /// Numeric values become metrics converted to double, so an int 3 becomes 3.0. Every other
    /// value becomes a string attribute capped at MaxAttributeLength. Entries whose raw value is
    /// null are skipped, so an unset property adds nothing.
    /// </summary>
    private static void ProcessEventData(IEvent e, AnalyticsData data)
    {
      foreach (var item in data.DataDict)
      {
        var key = item.Key;
        var value = item.Value.RawValue;

        if (value == null)
        {
          continue;
        }
        if (value.IsNumericType())
        {
          e.AddMetric(key, System.Convert.ToDouble(value));
        }
        else
        {
          var stringValue = value.ToString();
          // Math.Min keeps Substring in range for strings shorter than the cap.
          stringValue = stringValue.Substring(0, System.Math.Min(stringValue.Length, MaxAttributeLength));
          e.AddAttribute(key, stringValue);
        }
      }
    }
    private void OnFreeGoldAdTriggered(FreeGoldAdEventArgs e)
    {
      RecordEvent(GetCustomEvent("FreeGoldAdTriggered", e));
    }

    private void OnTournamentStartedSeen(TournamentEventArgs e)
    {
      // The recorded type is "TournamentStarted", not the handler's name; the filter list must
      // hold these recorded strings.
      RecordEvent(GetCustomEvent("TournamentStarted", e));
    }

    private void OnTournamentEndedSeen(TournamentEventArgs e)
    {
      RecordEvent(GetCustomEvent("TournamentEnded", e));
    }

    private void OnFreeGoldAdRewarded(FreeGoldAdEventArgs e)
    {
      RecordEvent(GetCustomEvent("FreeGoldAdRewarded", e));
    }

    private void OnFreeGoldAdNextAdOffered(FreeGoldAdEventArgs e)
    {
      RecordEvent(GetCustomEvent("FreeGoldAdNextAdOffered", e));
    }

    private void OnComebackShown(ComebackEventArgs e)
    {
      RecordEvent(GetCustomEvent("ComebackShown", e));
    }

    private void OnComebackAborted(ComebackEventArgs e)
    {
      RecordEvent(GetCustomEvent("ComebackAborted", e));
    }

    private void OnComebackClaimed(ComebackEventArgs e)
    {
      RecordEvent(GetCustomEvent("ComebackClaimed", e));
    }

    private void OnPairsVisited(AnalyticsEventArgs e)
    {
      RecordEvent(GetCustomEvent("PairsVisited", e));
    }

    private void OnContinueShown(ContinueEventArgs e)
    {
      RecordEvent(GetCustomEvent("ContinueShown", e));
    }

    private void OnDogPlaced(DogEventArgs e)
    {
      RecordEvent(GetCustomEvent("DogPlaced", e));
    }

    private void OnContinueUsed(ContinueEventArgs e)
    {
      RecordEvent(GetCustomEvent("ContinueUsed", e));
    }

    private void OnContinueDeclined(ContinueEventArgs e)
    {
      RecordEvent(GetCustomEvent("ContinueDeclined", e));
    }

    private void OnItemReceived(ItemReceivedEventArgs e)
    {
      RecordEvent(GetCustomEvent("ItemReceived", e));
    }

    private void OnLevelProperties(LevelPropertiesEventArgs e)
    {
      RecordEvent(GetCustomEvent("LevelProperties", e));
    }

    private void OnLevelStarted(LevelEventArgs e)
    {
      RecordEvent(GetCustomEvent("LevelStarted", e));
    }

    private void OnFTUEStepReached(FTUEStepEventArgs e)
    {
      RecordEvent(GetCustomEvent("FTUEStepReached", e));
    }

    private void OnFreeHeartRefillUsed(AnalyticsEventArgs e)
    {
      // Recorded as "FreeHeartRefill", which is shorter than the event and handler names.
      RecordEvent(GetCustomEvent("FreeHeartRefill", e));
    }

    private void OnFrameworkInitialized(AnalyticsEventArgs e)
    {
      RecordEvent(GetCustomEvent("FrameworkInitialized", e));
    }

    private void OnLastLevelWon(AnalyticsEventArgs e)
    {
      RecordEvent(GetCustomEvent("LastLevelWon", e));
    }

    private void OnConfigurationReceived(AnalyticsEventArgs e)
    {
      // Recorded as "ServerConfigurationReceived", and that string, not the handler name, is what
      // the filter list must contain to suppress it.
      RecordEvent(GetCustomEvent("ServerConfigurationReceived", e));
    }

    private void OnTileSetClaimed(TileSetEventArgs e)
    {
      RecordEvent(GetCustomEvent("TileSetClaimed", e));
    }

    private void OnTileSetEventReceived(TileSetEventArgs e)
    {
      RecordEvent(GetCustomEvent("TileSetEventReceived", e));
    }

    private void OnTileSetProgress(TileSetEventArgs e)
    {
      RecordEvent(GetCustomEvent("TileSetProgress", e));
    }

    private void OnQueueStepReached(LogicQueueEventArgs e)
    {
      // Recorded as "LogicQueueStepReached" although the source event is QueueStepReached.
      RecordEvent(GetCustomEvent("LogicQueueStepReached", e));
    }

    private void OnLevelWon(LevelEventArgs e)
    {
      RecordEvent(GetCustomEvent("LevelWon", e));
    }

    private void OnLevelLost(LevelEventArgs e)
    {
      RecordEvent(GetCustomEvent("LevelLost", e));
    }

    private void OnFriendsInvited(FriendInviteEventArgs e)
    {
      RecordEvent(GetCustomEvent("FriendsInvited", e));
    }

    private void OnNetworkChanged(NetworkChangedEventArgs e)
    {
      RecordEvent(GetCustomEvent("NetworkChanged", e));
    }

    private void OnLevelCancelled(LevelEventArgs e)
    {
      RecordEvent(GetCustomEvent("LevelCancelled", e));
    }

    private void OnPurchaseCurrencyAttempt(IAPDataEventArgs e)
    {
      RecordEvent(GetCustomEvent("PurchaseCurrencyAttempt", e));
    }

    private void OnLogOccured(LogEventArgs e)
    {
      // Every log event is recorded under the single type "Log"; its details travel only in the
      // data entries.
      RecordEvent(GetCustomEvent("Log", e));
    }

    private void OnPurchaseCurrencyValidation(IAPDataEventArgs e)
    {
      RecordEvent(GetCustomEvent("PurchaseCurrencyValidation", e));
    }

    /// <summary>
    /// A monetization event is sent only for real, first-time purchases; a null flag counts as
    /// false. With IsTestPurchase true, only the custom event below is sent. Both use the type name
    /// "PurchaseCurrencySucceeded", so filtering that name suppresses both.
    /// </summary>
    private void OnPurchaseCurrencySucceeded(IAPDataEventArgs e)
    {
      if (e.IapData.IsPurchaseRestoration.GetValueOrDefault(false) == false &&
          e.IapData.IsTestPurchase.GetValueOrDefault(false) == false)
      {
        RecordEvent(GetIAPEvent("PurchaseCurrencySucceeded", e));
      }
      RecordEvent(GetCustomEvent("PurchaseCurrencySucceeded", e));
    }

    private void OnPurchaseCurrencyDuplicated(IAPDataEventArgs e)
    {
      RecordEvent(GetCustomEvent("PurchaseCurrencyDuplicated", e));
    }

    private void OnPurchaseCurrencyFailed(IAPDataEventArgs e)
    {
      RecordEvent(GetCustomEvent("PurchaseCurrencyFailed", e));
    }

    private void OnConsumeProductSucceeded(VirtualGoodsEventArgs e)
    {
      RecordEvent(GetCustomEvent("ConsumeProductSucceeded", e));
    }

    private void OnAskedHeart(GiftingEventArgs e)
    {
      RecordEvent(GetCustomEvent("AskedHeart", e));
    }

    private void OnSendHeart(GiftingEventArgs e)
    {
      RecordEvent(GetCustomEvent("SendHeart", e));
    }

    private void OnReceivedHeart(GiftingEventArgs e)
    {
      RecordEvent(GetCustomEvent("ReceivedHeart", e));
    }

    private void OnAssetBundleDownloadAttempting(AssetBundleEventArgs e)
    {
      RecordEvent(GetCustomEvent("AssetBundleDownloadAttempting", e));
    }

    private void OnAssetBundleDownloadSuccess(AssetBundleEventArgs e)
    {
      RecordEvent(GetCustomEvent("AssetBundleDownloadSuccess", e));
    }

    private void OnAssetBundleDownloadFail(AssetBundleEventArgs e)
    {
      RecordEvent(GetCustomEvent("AssetBundleDownloadFail", e));
    }


    private void OnClaimedHeart(GiftingEventArgs e)
    {
      RecordEvent(GetCustomEvent("ClaimedHeart", e));
    }

    private void OnViewedScreen(NavigationEventArgs e)
    {
      RecordEvent(GetCustomEvent("ViewedScreen", e));
    }

    private void OnViewedPopup(NavigationEventArgs e)
    {
      RecordEvent(GetCustomEvent("ViewedPopup", e));
    }

    private void OnTouchedScreenButton(NavigationEventArgs e)
    {
      RecordEvent(GetCustomEvent("TouchedScreenButton", e));
    }

    private void OnThirdPartyLoginAttempt(LoginEventArgs e)
    {
      RecordEvent(GetCustomEvent("ThirdPartyLoginAttempt", e));
    }

    private void OnThirdPartyLoginSuceeded(LoginEventArgs e)
    {
      RecordEvent(GetCustomEvent("ThirdPartyLoginSucceeded", e));
    }

    private void OnThirdPartyLoginFailed(LoginEventArgs e)
    {
      RecordEvent(GetCustomEvent("ThirdPartyLoginFailed", e));
    }

    private void OnThirdPartyLoginCancelled(LoginEventArgs e)
    {
      RecordEvent(GetCustomEvent("ThirdPartyLoginCancelled", e));
    }

    private void OnAdShowAttempt(AdEventArgs e)
    {
      RecordEvent(GetCustomEvent("AdShowAttempt", e));
    }


    private void OnSceneLoadingCompleted(TimeEventArgs e)
    {
      RecordEvent(GetCustomEvent("SceneLoadingCompleted", e));
    }

    private void OnInitialLoadCompleted(InitialLoadEventArgs e)
    {
      RecordEvent(GetCustomEvent("InitialLoadCompleted", e));
    }

    private void OnAppsFlyerConversionDataCollected(AppsFlyerConversionDataEventArgs e)
    {
      RecordEvent(GetCustomEvent("AppsFlyerConversionDataCollected", e));
    }

    private void OnAdLoading(AdEventArgs e)
    {
      RecordEvent(GetCustomEvent("AdLoading", e));
    }

    private void OnAdLoaded(AdEventArgs e)
    {
      RecordEvent(GetCustomEvent("AdLoaded", e));
    }

    private void OnAdFailedToLoad(AdEventArgs e)
    {
      RecordEvent(GetCustomEvent("AdFailedToLoad", e));
    }

    private void OnAdOpening(AdEventArgs e)
    {
      RecordEvent(GetCustomEvent("AdOpening", e));
    }

    private void OnAdClosed(AdEventArgs e)
    {
      RecordEvent(GetCustomEvent("AdClosed", e));
    }

    private void OnAdLeavingApplication(AdEventArgs e)
    {
      RecordEvent(GetCustomEvent("AdLeavingApplication", e));
    }

    private void OnAdRewarded(AdEventArgs e)
    {
      RecordEvent(GetCustomEvent("AdRewarded", e));
    }

    private void OnUITouched(UserInputEventArgs e)
    {
      RecordEvent(GetCustomEvent("UITouched", e));
    }

    private void OnTileTouched(UserInputEventArgs e)
    {
      RecordEvent(GetCustomEvent("TileTouched", e));
    }

    private void OnAppRated(AnalyticsEventArgs e)
    {
      RecordEvent(GetCustomEvent("AppRated", e));
    }

    private void OnStartedFromLocalNotification(NotificationEventArgs e)
    {
      RecordEvent(GetCustomEvent("StartedFromLocalNotification", e));
    }

    private void OnStartedFromPushNotification(NotificationEventArgs e)
    {
      RecordEvent(GetCustomEvent("StartedFromPushNotification", e));
    }

    private void OnEnteredForegroundFromLocalNotification(NotificationEventArgs e)
    {
      RecordEvent(GetCustomEvent("EnteredForegroundFromLocalNotification", e));
    }

    private void OnEnteredForegroundFromPushNotification(NotificationEventArgs e)
    {
      RecordEvent(GetCustomEvent("EnteredForegroundFromPushNotification", e));
    }

    private void OnOfferReceived(OfferEventArgs e)
    {
      RecordEvent(GetCustomEvent("OfferReceived", e));
    }

    private void OnOfferShown(OfferEventArgs e)
    {
      RecordEvent(GetCustomEvent("OnOfferShown", e));
    }

    private void OnSelfieShared(ShareEventArgs e)
    {
      RecordEvent(GetCustomEvent("SelfieShared", e));
    }

    private void OnPowerUpUsed(PowerUpEventArgs e)
    {
      RecordEvent(GetCustomEvent("PowerUpUsed", e));
    }

    private void OnChallengeStarted(ChallengeEventArgs e)
    {
      RecordEvent(GetCustomEvent("ChallengeStarted", e));
    }

    private void OnChallengeProgress(ChallengeEventArgs e)
    {
      RecordEvent(GetCustomEvent("ChallengeProgress", e));
    }

    private void OnChallengeClaimed(ChallengeEventArgs e)
    {
      RecordEvent(GetCustomEvent("ChallengeClaimed", e));
    }

    /// <summary>
    /// Follows the same filter rule as GetCustomEvent, then builds a MonetizationEvent tagged with
    /// the type in a purchaseType attribute.
    /// </summary>
    private static MonetizationEvent GetIAPEvent(string eventType, IAPDataEventArgs e)
    {
      var filteredEvents = FilteredEvents;
      if (filteredEvents != null && filteredEvents.Contains(eventType))
      {
        return null;
      }
      var monetizationEvent = new MonetizationEvent();

      monetizationEvent.AddAttribute("purchaseType", eventType);
      FillIAPEvent(monetizationEvent, e);
      // Only the IAP data group is copied here; the other groups go into the separate custom
      // event.
      ProcessEventData(monetizationEvent, e.IapData);

      return monetizationEvent;
    }

    /// <summary>
    /// Copies purchase fields into the SDK's typed properties. Nullable price and quantity stay
    /// null when absent and are otherwise converted to double, so a Quantity of 2 becomes 2.0.
    /// </summary>
    private static void FillIAPEvent(MonetizationEvent monetizationEvent, IAPDataEventArgs e)
    {
      monetizationEvent.Currency = e.IapData.Currency;
      monetizationEvent.ItemPrice = e.IapData.ItemPrice == null
        ? (double?)null
        : System.Convert.ToDouble(
          e.IapData.ItemPrice.Value);
      monetizationEvent.ItemPriceFormatted = e.IapData.ItemPriceFormatted;
      monetizationEvent.ProductId = e.IapData.ProductId;
      monetizationEvent.Quantity = e.IapData.Quantity == null
        ? (double?)null
        : System.Convert.ToDouble(e.IapData.Quantity.Value);
      // The store comes from the player's other data, not from the IAP data.
      monetizationEvent.Store = e.PlayerOtherData.Store;
      monetizationEvent.TransactionId = e.IapData.TransactionId;
    }
  }
}
