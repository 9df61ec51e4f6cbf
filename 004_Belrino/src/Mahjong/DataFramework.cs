/*
 * A lazily created singleton that survives scene loads and holds serialized references to the
 * app's service components, exposing most of them through read-only properties. On first access,
 * Instance loads the prefab named "DataFramework" from Resources, instantiates it, renames the
 * copy and marks it as persistent. After OnDestroy sets the quitting flag, Instance returns null.
 * IsNull uses reflection to scan every non-public instance field and reports whether any reference
 * is missing, and it keeps a positive result in a static flag. Awake asserts that each reference
 * is assigned and then picks AdMob as the active rewarded integration by disabling the AdColony
 * one.
 */
using System.Reflection;

using Belrino.Mahjong.AnalyticsDataDispatching;

using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



namespace Belrino.Mahjong
{
    /// <summary>
    /// Represents the root framework class, holding all core components and is depicting all
    /// modules and subsystems that need to run throughout the lifetime of the app. The main task
    /// of this class is to initialize framework components and to ensure that each module has access
    /// to all data and services it needs to do its job.
    /// </summary>
    public class DataFramework : MonoBehaviour
    {
        /// <summary>
        /// Only the Instance getter assigns this. Awake does not set it, so a copy placed in a
        /// scene by hand is not seen as the singleton.
        /// </summary>
        private static DataFramework instance;
        /// <summary>
        /// Set by CheckComponents when it finds a null field. Nothing shown clears it, so once
        /// IsNull has reported true it keeps returning true without scanning again.
        /// </summary>
        private static bool componentIsNull;
        /// <summary>
        /// Static and set by OnDestroy, so it outlives the destroyed object. From then on, Instance
        /// yields null and IsNull yields true.
        /// </summary>
        private static bool applicationIsQuitting;

        /// <summary>
        /// All of these are assigned in the inspector on the prefab. CheckComponents reflects over
        /// every non-public instance field, so any new private instance field that may legally be
        /// null will make IsNull report true.
        /// </summary>
        [SerializeField]
        private AdMobRewarded adMobRewarded;
        [SerializeField]
        private AdColonyRewarded adColonyRewarded;
        [SerializeField]
        private AdMobIntegrationInterstitial adMobInterstitial;
        [SerializeField]
        private GoogleBackButtonManager googleBackButtonManager;
        [SerializeField]
        private UIContextManager uiContextManager;
        [SerializeField]
        private FBHandler fBHandler;
        [SerializeField]
        private IAPHandler iAPHandler;
        [SerializeField]
        private VirtualGoodsHandler virtualGoodsHandler;
        [SerializeField]
        private AnalyticsDataDispatcher analyticsDataDispatcher;
        [SerializeField]
        private GameConfigBehaviour gameConfig;
        [SerializeField]
        private UserDataBehaviour userData;
        [SerializeField]
        private NetworkReachabilityChecker networkReachabilityChecker;
        [SerializeField]
        private AWSCognitoCredentials awsCredentials;
        [SerializeField]
        private AWSCognitoLambda awsLambda;
        [SerializeField]
        private CredentialsObject credentialsObject;
        [SerializeField]
        private ScreenObserver screenObserver;
        [SerializeField]       
        private AutoPopupLogic autoPopupLogic;
        [SerializeField]
        private AWSSimpleNotification awsSimpleNotification;
        [SerializeField]
        private I2LocalizationInitializer i2LocalizationInitializer;
        [SerializeField]
        private ButtonBlockManager buttonBlockManager;
        [SerializeField]
        private LeaderboardBehaviour leaderboard;
        [SerializeField]
        private Challenges challenges;
        [SerializeField]
        private ProfileObserver profileObserver;
        [SerializeField]
        private AssetBundleManager assetBundleManager;
        [SerializeField]
        private MainThreadDispatcher mainThreadDispatcher;
        [SerializeField]
        private OnlineLogger onlineLogger;
        [SerializeField]
        private DeviceCapabilities deviceCapabilities;

        
        public DataFramework()
        {
        }


        /// <summary>
        /// Gets instance of the DataFramework.
        /// </summary>
        public static DataFramework Instance
        {
            get
            {
                // Returning null here stops a late access during shutdown from loading and
                // instantiating a fresh copy after the original was destroyed.
                if (applicationIsQuitting)
                {
                    return null;
                }
                if (instance == null)
                {
                    // The prefab must sit in a Resources folder under exactly this name and be a
                    // GameObject; otherwise the as cast yields null.
                    var singleton =
                        Resources.Load("DataFramework") as GameObject;

                    // Unity runs Awake during Instantiate, so the reference assertions run before
                    // this field is assigned.
                    instance = Instantiate(singleton).GetComponent<DataFramework>();
                    // Drops the "(Clone)" suffix that Instantiate adds to the copy's name.
                    instance.gameObject.name = "DataFramework";
                    // Keeps the object, with all its child components, alive across scene loads,
                    // so every scene shares the same services.
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }

        /// <summary>
        /// To determine whether any component is null.
        /// </summary>
        public static bool IsNull
        {
            get
            {
                // A scan runs only when the app is not quitting, no null was found earlier, and
                // the singleton already exists. For example, calling IsNull before anything has
                // touched Instance returns true without scanning.
                if (!applicationIsQuitting && !componentIsNull && instance != null)
                {
                    CheckComponents();
                }
                else
                {
                    return true;
                }

                // Reached only after a scan; this is true exactly when the scan found a null
                // field.
                return componentIsNull;
            }
        }


        /// <summary>
        /// Checks components for null references.
        /// </summary>
        private static void CheckComponents()
        {
            // BindingFlags.Instance leaves out the three static fields, so only the serialized
            // component references on the object are checked.
            FieldInfo[] fieldInfos = instance.GetType().GetFields(BindingFlags.NonPublic |
                 BindingFlags.Instance);

            // iterates over fields and checks for null references
            foreach (var fieldInfo in fieldInfos)
            {
                if (fieldInfo.GetValue(instance) == null)
                {
                    // The first null field decides the answer, so the loop stops there instead of
                    // checking the rest.
                    componentIsNull = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Get or sets global scale factor. Always represents the relation between
        /// current screen.width to reference screen width.
        /// </summary>
        public float ScaleFactor { get; set; }

        /// <summary>
        /// Gets <see cref="ButtonBlockManager"/>. Lets components know if buttons are currently 
        /// blocked.
        /// </summary>
        public ButtonBlockManager ButtonBlockManager
        {
            get { return buttonBlockManager; }
        }

        /// <summary>
        /// Gets <see cref="AWSSimpleNotification"/>.
        /// </summary>
        public AWSSimpleNotification AWSSimpleNotification
        {
            get { return awsSimpleNotification; }
        }

        /// <summary>
        /// Gets <see cref="Challenges"/>.
        /// </summary>
        public Challenges Challenges
        {
            get { return challenges; }
        }

        /// <summary>
        /// Gets rewarded addon admob integration.
        /// </summary>
        public RewardedIntegration RewardedIntegration
        {
            // Always returns the AdMob component upcast to its base type, whichever integration is
            // enabled. The AdColony component has no accessor here.
            get { return adMobRewarded; }
        }

        /// <summary>
        /// Gets AdMob interstitial ads integration.
        /// </summary>
        public AdMobIntegrationInterstitial AdMobInterstitial
        {
            get { return adMobInterstitial; }
        }

        /// <summary>
        /// Gets <see cref="GoogleBackButtonManager"/>.
        /// </summary>
        public GoogleBackButtonManager GoogleBackButtonManager
        {
            get { return googleBackButtonManager; }
        }

        /// <summary>
        /// Gets <see cref="UIContextManager"/>.
        /// </summary>
        public UIContextManager UiContextManager
        {
            get { return uiContextManager; }
        }

        /// <summary>
        /// Gets <see cref="FBHandler"/>. 
        /// </summary>
        public FBHandler FBHandler
        {
            get { return fBHandler; }
        }

        /// <summary>
        /// Gets <see cref="IAPHandler"/>.
        /// </summary>
        public IAPHandler IAPHandler
        {
            get { return iAPHandler; }
        }

        /// <summary>
        /// Gets <see cref="VirtualGoodsHandler"/>.
        /// </summary>
        public VirtualGoodsHandler VirtualGoodsHandler
        {
            get { return virtualGoodsHandler; }
        }

        public AutoPopupLogic AutoPopupLogic
        {
            get { return autoPopupLogic; }
        }

        /// <summary>
        /// Gets <see cref="AnalyticsDataDispatching.AnalyticsDataDispatcher"/>.
        /// </summary>
        public AnalyticsDataDispatcher AnalyticsDataDispatcher
        {
            get { return analyticsDataDispatcher; }
        }

        /// <summary>
        /// Gets <see cref="GameConfigBehaviour"/>.
        /// </summary>
        public GameConfigBehaviour GameConfig
        {
            get { return gameConfig; }
        }

        /// <summary>
        /// Gets <see cref="UserDataBehaviour"/>.
        /// </summary>
        public UserDataBehaviour UserData
        {
            get { return userData; }
        }

        /// <summary>
        /// Gets <see cref="NetworkReachabilityChecker"/>.
        /// </summary>
        public NetworkReachabilityChecker NetworkReachabilityChecker
        {
            get { return networkReachabilityChecker; }
        }

        /// <summary>
        /// Gets <see cref="AWSCognitoCredentials"/>.
        /// </summary>
        public AWSCognitoCredentials AwsCredentials
        {
            get { return awsCredentials; }
        }

        /// <summary>
        /// Gets <see cref="AWSCognitoLambda"/>.
        /// </summary>
        public AWSCognitoLambda AwsLambda
        {
            get { return awsLambda; }
        }

        /// <summary>
        /// Gets <see cref="CredentialsObject"/>.
        /// </summary>
        public CredentialsObject CredentialsObject
        {
            get { return credentialsObject; }
        }

        /// <summary>
        /// Gets <see cref="ScreenObserver"/>.
        /// </summary>
        public ScreenObserver ScreenObserver
        {
            get { return screenObserver; }
        }


        /// <summary>
        /// Gets <see cref="I2LocalizationInitializer"/>.
        /// </summary>
        public I2LocalizationInitializer I2LocalizationInitializer
        {
            get { return i2LocalizationInitializer; }
        }

        /// <summary>
        /// Gets <see cref="LeaderboardBehaviour"/>.
        /// </summary>
        public LeaderboardBehaviour Leaderboard
        {
            get { return leaderboard; }
        }

        public ProfileObserver ProfileObserver
        {
            get { return profileObserver; }
        }

        public AssetBundleManager AssetBundleManager
        {
            get { return assetBundleManager; }
        }

        public MainThreadDispatcher MainThreadDispatcher
        {
            get { return mainThreadDispatcher; }
        }

        public OnlineLogger OnlineLogger
        {
            get { return onlineLogger; }
        }

        public DeviceCapabilities DeviceCapabilities
        {
            get { return deviceCapabilities; }
        }


        /// <summary>
        /// These checks run each time the prefab is instantiated. In builds where Unity assertions
        /// are compiled out, they do nothing and a missing reference goes unnoticed until it is
        /// used.
        /// </summary>
        private void Awake()
        {
            // references needed to initialize
            Assert.IsTrue(adMobRewarded != null, "adMobRewarded != null");
            Assert.IsTrue(adColonyRewarded != null, "adColonyRewarded != null");
            Assert.IsTrue(adMobInterstitial != null, "adMobInterstitial != null");
            Assert.IsTrue(googleBackButtonManager != null, "googleBackButtonManager != null");
            Assert.IsTrue(uiContextManager != null, "uiContextManager != null");
            Assert.IsTrue(fBHandler != null, "fBHandler != null");
            Assert.IsTrue(iAPHandler != null, "iAPHandler != null");
            Assert.IsTrue(virtualGoodsHandler != null, "virtualGoodsHandler != null");
            Assert.IsTrue(analyticsDataDispatcher != null, "analyticsDataDispatcher != null");
            Assert.IsTrue(gameConfig != null, "gameConfig != null"); 
            Assert.IsTrue(userData != null, "userData != null"); 
            Assert.IsTrue(networkReachabilityChecker != null, "networkReachabilityChecker != null");
            Assert.IsTrue(awsCredentials != null, "awsCredentials != null");
            Assert.IsTrue(awsLambda != null, "awsLambda != null");
            Assert.IsTrue(credentialsObject != null, "credentialsObject != null");
            Assert.IsTrue(screenObserver != null, "screenObserver != null");
            Assert.IsTrue(autoPopupLogic != null, "autoPopupLogic != null");
            Assert.IsTrue(awsSimpleNotification != null, "awsSimpleNotification != null");
            Assert.IsTrue(i2LocalizationInitializer != null, "i2LocalizationInitializer != null");
            Assert.IsTrue(buttonBlockManager != null, "buttonBlockManager != null");
            Assert.IsTrue(leaderboard != null, "leaderboard != null");
            Assert.IsTrue(challenges != null, "challenges != null");
            Assert.IsTrue(profileObserver != null, "profileObserver != null");
            Assert.IsTrue(assetBundleManager != null, "assetBundleManager != null");
            Assert.IsTrue(mainThreadDispatcher != null, "mainThreadDispatcher != null");
            Assert.IsTrue(onlineLogger != null, "onlineLogger != null");
            Assert.IsTrue(deviceCapabilities != null, "deviceCapabilities != null");

            // initialize default rewarded integration
            RewardedIntegration integration = adMobRewarded;
            // Through the base-typed local, only AdMob is turned on and AdColony is turned off, so
            // one rewarded integration is active by default.
            integration.enabled = true;
            adColonyRewarded.enabled = false;
        }

        private void OnDestroy()
        {
            // The object persists through scene loads, so this normally runs only on app exit. Any
            // destruction of a DataFramework, though, makes Instance return null for the rest of
            // the session.
            applicationIsQuitting = true;
        }

        /// <summary>
        /// The quoted separators are literals, so the output does not change with culture. "fff"
        /// adds milliseconds, and K writes "Z" for UTC values, an offset such as +02:00 for local
        /// values, and nothing when the kind is unspecified.
        /// </summary>
        public static readonly string DateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffK";
    }
}
