/*
 * Runs the settings popup. It builds one row per entry of a shared static table, skipping entries
 * whose unsupportedPlatforms holds the running platform, and routes row presses back by table
 * index to one handler per entry. Labels for notifications, Facebook and social login live in that
 * table and are rewritten on state changes, through events subscribed in Start or direct calls,
 * each followed by a full rebuild. Awake must create itemList before OnEnable or Start rebuilds.
 * The popup also shows version and identity text and turns Twitter responses into a message popup,
 * guarded by a timeout coroutine.
 */
using Amazon.CognitoIdentity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belrino.Extension;
using Belrino.Mahjong.AnalyticsDataDispatching;
using UnityEngine;
using UnityEngine.Assertions;
using Debug = UnityEngine.Debug;

namespace Belrino.Mahjong
{
    public class PopupSettings : PopupBase
    {
        [SerializeField] private RectTransform scrollView;
        [SerializeField] private GameObject itemPrefab;
        [SerializeField] private TMPro.TMP_Text versionText;
        [SerializeField] private TMPro.TMP_Text idText;
        /// <summary>
        /// Filled in by OnValidate in the editor and shown in the version text only when BuildInfo
        /// has no cloud build info.
        /// </summary>
        [SerializeField] private string gitShaHash;

        private System.Collections.Generic.List<GameObject> itemList;
        /// <summary>
        /// Lets only the first response after HandleTwitter clears it, or the timeout, produce a
        /// message popup.
        /// </summary>
        private bool receivedTwitterResponse;

        /// <summary>
        /// Positions in the settings table; OnSettingPressed receives these table indices, not row
        /// positions, so they stay valid when rows are skipped on a platform, but reordering the
        /// table requires changing them in step.
        /// </summary>
        private const int LanguagesIndex = 0;
        private const int NotificationIndex = 1;
        private const int PrivacyIndex = 2;
        private const int TosIndex = 3;
        private const int SupportIndex = 4;
        private const int FBIndex = 5;
        private const int SocialLoginIndex = 6;
        private const int TwitterIndex = 7;
        private const int RestoreTransactionsIndex = 8;
        private const int PeppyIndex = 9;


        /// <summary>
        /// button and symbol are matched against child GameObject names in InterfaceSettingsItem,
        /// text is a localization key, and unsupportedPlatforms is checked against
        /// Application.platform in CreateItems.
        /// </summary>
        public struct SettingsInfo
        {
            public string button;
            public string symbol;
            public string text;
            public RuntimePlatform[] unsupportedPlatforms;
        }

        /// <summary>
        /// Resolved through the DataFramework singleton on every access rather than cached.
        /// </summary>
        private static FBHandler FbHandler { get { return DataFramework.Instance.FBHandler; } }
        private static AWSCognitoCredentials AwsCredentials { get { return DataFramework.Instance.AwsCredentials; } }
        private static CredentialsObject CredentialsObject { get { return DataFramework.Instance.CredentialsObject; } }

        private static readonly string I2VersionString = "pu_settings_version";
        private static readonly string I2IDString = "pu_settings_ID";
        private static readonly string NotificationsOn = "pu_settings_notifications_on";
        private static readonly string NotificationsOff = "pu_settings_notifications_off";
        /// <summary>
        /// LoggedIn maps to the log-out key and LoggedOut to the log-in key, so a signed-in user
        /// sees the action that signs out.
        /// </summary>
        private static readonly string LoggedIn = "pu_settings_LogOut";
        private static readonly string LoggedOut = "pu_settings_LogIn";
        /// <summary>
        /// Substrings searched for in a Twitter response; timedOut, httpErrorCode and apiErrorCode
        /// all share the pu_twitter_error text.
        /// </summary>
        private const string TwitterSuccess = "success";
        private static readonly string TwitterSuccessLocTag = "pu_twitter_success";
        private const string TwitterTimedOut = "timedOut";
        private static readonly string TwitterTimedOutLocTag = "pu_twitter_error";
        private const string TwitterAccessDenied = "accessDenied";
        private static readonly string TwitterAccessDeniedLocTag = "pu_twitter_accessDenied";
        private const string TwitterNoAccountFound = "noAccountFound";
        private static readonly string TwitterNoAccountFoundLocTag = "pu_twitter_noAccountFound";
        private const string TwitterHttpErrorCode = "httpErrorCode";
        private static readonly string TwitterHttpErrorCodeLocTag = "pu_twitter_error";
        private const string TwitterApiErrorCode = "apiErrorCode";
        private static readonly string TwitterApiErrorCodeLocTag = "pu_twitter_error";
        private static readonly string privacyUrl = "http://www.game-studio.example/privacy";
        private static readonly string tosUrl = "http://www.game-studio.example/terms";
        private static readonly string supportUrl = "mailto:support@game-studio.example?subject=Support&body=";

        /// <summary>
        /// Scroll view height grows from this base by DistanceBetweenItems per created row.
        /// </summary>
        private static readonly Vector2 BaseScrollViewSize = new Vector2(556, 21);
        private static readonly float DistanceBetweenItems = 100f;
        /// <summary>
        /// Seconds WaitForTwitterResponseOrTimeout waits before reporting TwitterTimedOut.
        /// </summary>
        private static readonly float TwitterTimeoutDuration = 3f;

        /// <summary>
        /// Static and shared by every PopupSettings instance. Elements are overwritten in place, so
        /// labels written by one instance persist into the next. Entries with string.Empty text get
        /// their key at runtime: Notifications in UpdateNotification, Facebook in Start and
        /// FBChange, and social login in OnEnable, Start and SocialPlatformChange.
        /// </summary>
        private static readonly SettingsInfo[] settings =
        {
            new SettingsInfo {button = "BtnGrey", symbol = "Languages", text = "pu_settings_languages"},
            new SettingsInfo {button = "BtnGrey", symbol = "Notifications", text = string.Empty},
            new SettingsInfo {button = "BtnGrey", symbol = "Privacy", text = "pu_settings_privacy", unsupportedPlatforms = new[] { RuntimePlatform.WebGLPlayer }},
            new SettingsInfo {button = "BtnGrey", symbol = "Service", text = "pu_settings_tos", unsupportedPlatforms = new[] { RuntimePlatform.WebGLPlayer }},
            new SettingsInfo {button = "BtnGrey", symbol = "Support", text = "pu_settings_support", unsupportedPlatforms = new[] { RuntimePlatform.WebGLPlayer }},
            new SettingsInfo {button = "BtnBlue", symbol = "Facebook", text = string.Empty, unsupportedPlatforms = new[] { RuntimePlatform.WebGLPlayer }},
            new SettingsInfo {button = "BtnGreen", symbol = "GooglePlay", text = string.Empty, unsupportedPlatforms = new[] { RuntimePlatform.WebGLPlayer }},
            new SettingsInfo {button = "BtnBlue", symbol = "Twitter", text = "pu_settings_followOnTwitter", unsupportedPlatforms = new[] { RuntimePlatform.Android, RuntimePlatform.WebGLPlayer } },
            new SettingsInfo {button = "BtnBlue", symbol = "Service", text = "pu_settings_restoreTransactions", unsupportedPlatforms = new[] { RuntimePlatform.Android, RuntimePlatform.WebGLPlayer }},
            new SettingsInfo {button = "BtnBlue", symbol = "231", text = "pu_settings_pairs"},
        };

        /// <summary>
        /// The checks are ordered: any response containing "success" is treated as success and
        /// shown as Info, everything else is an Error. Example: "timedOut" fails the success check,
        /// matches TwitterTimedOut, and shows the pu_twitter_error text as an error. A non-empty
        /// response matching no key is shown verbatim; a null or empty one only hides the spinner
        /// and sets the flag.
        /// </summary>
        public void OnTwitterResponse(string response)
        {
            // Once set, the flag stays true until HandleTwitter clears it, so later calls do
            // nothing.
            if (!receivedTwitterResponse)
            {
                PopupBase.PopupManager.ShowSpinner = false;
                receivedTwitterResponse = true;
                if (!String.IsNullOrEmpty(response))
                {
                    bool isError = !response.Contains(TwitterSuccess);
                    string message = response;
                    if (response.Contains(TwitterSuccess))
                    {
                        message = I2.Loc.ScriptLocalization.Get(TwitterSuccessLocTag);
                    }
                    else if (response.Contains(TwitterTimedOut))
                    {
                        message = I2.Loc.ScriptLocalization.Get(TwitterTimedOutLocTag);
                    }
                    else if (response.Contains(TwitterAccessDenied))
                    {
                        message = I2.Loc.ScriptLocalization.Get(TwitterAccessDeniedLocTag);
                    }
                    else if (response.Contains(TwitterNoAccountFound))
                    {
                        message = I2.Loc.ScriptLocalization.Get(TwitterNoAccountFoundLocTag);
                    }
                    else if (response.Contains(TwitterApiErrorCode))
                    {
                        message = I2.Loc.ScriptLocalization.Get(TwitterApiErrorCodeLocTag);
                    }
                    else if (response.Contains(TwitterHttpErrorCode))
                    {
                        message = I2.Loc.ScriptLocalization.Get(TwitterHttpErrorCodeLocTag);
                    }

                    PopupManager.ShowPU(PopupType.Message, OpenFlags.None, new MessageData { messageType = isError ? PopupMessageType.Error : PopupMessageType.Info, uniqueMessage = message});
                }
            }
        }

        private void OnEnable()
        {
            // The list is rebuilt only when the sign-in state changed while the popup was closed,
            // which avoids recreating every row on each open.
            if (settings[SocialLoginIndex].text != (Social.localUser.authenticated ? LoggedIn : LoggedOut))
            {
                // Comparing with the shared static label also catches the first ever opening, when
                // the label is still string.Empty from the table, so that case rebuilds too.
                settings[SocialLoginIndex].text = Social.localUser.authenticated ? LoggedIn : LoggedOut;
                RebuildList();
            }
        }

        private void Awake()
        {
            Assert.IsTrue(scrollView != null, "scrollView != null");
            Assert.IsTrue(itemPrefab != null, "itemPrefab != null");
            Assert.IsTrue(versionText != null, "versionText != null");
            Assert.IsTrue(idText != null, "idText != null");
            // Created here because OnEnable runs after Awake but before Start and may already call
            // RebuildList.
            itemList = new System.Collections.Generic.List<GameObject>();
        }

        private void Start()
        {
            // The -= before each += keeps every handler from being registered twice.
            UserData.Settings.NotificationsEnabledChanged -= UpdateNotification;
            UserData.Settings.NotificationsEnabledChanged += UpdateNotification;
            FbHandler.LoggedInChanged -= FBChange;
            FbHandler.LoggedInChanged += FBChange;
            AwsCredentials.Credentials.IdentityChangedEvent -= UpdateID;
            AwsCredentials.Credentials.IdentityChangedEvent += UpdateID;
            
            // Labels are set before UpdateNotification, whose RebuildList then creates rows with
            // all state-dependent labels filled in.
            InitBuildInfo();
            settings[FBIndex].text = Facebook.Unity.FB.IsLoggedIn ? LoggedIn : LoggedOut;
            settings[SocialLoginIndex].text = Social.localUser.authenticated ? LoggedIn : LoggedOut;
            UpdateNotification(null);
        }

        private void InitBuildInfo()
        {
            // The cached identity id is expected to contain a ':' and only the part after the
            // first one is kept, e.g. "x:abc" becomes "abc"; a null or empty id skips the split,
            // and SetIdText then shows an empty id.
            string id = AwsCredentials.Credentials.GetCachedIdentityId();
            if(!String.IsNullOrEmpty(id))
            id = id.Split(':')[1];

            // app version
            versionText.text =
                string.Format(I2.Loc.ScriptLocalization.Get(I2VersionString), Application.version, CredentialsObject.Data.DeploymentStage, BuildInfo.HasCloudBuildInfo() ? BuildInfo.GetCloudBuildInfo() : gitShaHash);

            // Cognito ID
            SetIdText(id);
        }

        private void RebuildList()
        {
            ClearItems();
            CreateItems();
        }

        private void SetIdText(string rawId)
        {
            if (string.IsNullOrEmpty(rawId))
            {
                rawId = string.Empty;
            }

            // Trim the "appname-" prefix and "environment-" prefix
            string[] segments = rawId.Split('-');
            // Keeps the text after the last '-', e.g. "a-b-c" becomes "c"; a string without '-' is
            // kept whole, and an empty one stays empty.
            string id = segments[segments.Length - 1];
            idText.text = string.Format(I2.Loc.ScriptLocalization.Get(I2IDString), id);
        }

        private void UpdateID(object sender, Amazon.CognitoIdentity.CognitoAWSCredentials.IdentityChangedArgs e)
        {
            // The new id goes to SetIdText directly, without the ':' split done in InitBuildInfo.
            SetIdText(e.NewIdentityId);
        }

        private void UpdateNotification(Setting setting)
        {
            // The setting argument is not read, which is why Start can call this with null.
            settings[NotificationIndex].text =
                UserData.Settings.NotificationsEnabled ? NotificationsOn : NotificationsOff;
            RebuildList();
        }

        private void ClearItems()
        {
            // Destroy only takes effect at the end of the frame, so the list is cleared at once;
            // CreateItems positions rows by itemList.Count and must see it start at zero.
            itemList.ForEach(item => { Destroy(item); });
            itemList.Clear();
        }

        private void CreateItems()
        {
            for (int i = 0; i < settings.Length; i++)
            {
                SettingsInfo info = settings[i];
                // A row is skipped when Application.platform appears in its unsupportedPlatforms;
                // on WebGLPlayer only the Languages, Notifications and PeppyIndex rows remain, and
                // on Android the Twitter and restore rows are dropped.
                bool enable = info.unsupportedPlatforms.IsNullOrEmpty() || !info.unsupportedPlatforms.Any(p => p == Application.platform);

                if(enable)
                {
                    var newGo = GameObject.Instantiate(itemPrefab);
                    newGo.transform.SetParent(scrollView, false);
                    // The offset is added to the prefab's own local position: the first row moves
                    // down 10, the second 110, the third 210 (DistanceBetweenItems times the rows
                    // already placed, plus 10).
                    newGo.transform.localPosition += new Vector3(0, DistanceBetweenItems * -itemList.Count - 10);
                    // The table index i is passed rather than the row position, so
                    // OnSettingPressed can switch on the index constants.
                    newGo.GetComponent<InterfaceSettingsItem>().UpdateInformation(info, i, (itemIndex) => OnSettingPressed(itemIndex));
                    itemList.Add(newGo);
                }
            }

            // Example: eight rows give a height of 21 + 8 * 100 = 821, with the width staying 556.
            scrollView.sizeDelta = (BaseScrollViewSize + new Vector2(0, itemList.Count * DistanceBetweenItems));
        }

        private void FBChange(bool login, bool onInit)
        {
            // onInit is not read; the label follows only the login flag.
            settings[FBIndex].text = login ? LoggedIn : LoggedOut;
            RebuildList();
        }

        private void SocialPlatformChange(bool login)
        {
            // Called only from HandleSocialLogin, with Social.localUser.authenticated read after
            // the sign-in or sign-out.
            settings[SocialLoginIndex].text = login ? LoggedIn : LoggedOut;
            RebuildList();
        }

        private void OnDestroy()
        {
            // Rows are destroyed first; handlers are removed only while DataFramework.IsNull is
            // false, since the static accessors go through DataFramework.Instance.
            ClearItems();
            if (!DataFramework.IsNull)
            {
                AwsCredentials.Credentials.IdentityChangedEvent -= UpdateID;
                UserData.Settings.NotificationsEnabledChanged -= UpdateNotification;
                FbHandler.LoggedInChanged -= FBChange;
            }
        }

        private void OnSettingPressed(int index)
        {
            switch (index)
            {
                case LanguagesIndex:
                    HandleLanguages();
                    break;
                case NotificationIndex:
                    HandleNotifications();
                    break;
                case FBIndex:
                    HandleFB();
                    break;
                case SocialLoginIndex:
                    HandleSocialLogin();
                    break;
                case SupportIndex:
                    HandleSupport();
                    break;
                case PrivacyIndex:
                    HandlePrivacy();
                    break;
                case TosIndex:
                    HandleTos();
                    break;
                case TwitterIndex:
                    HandleTwitter();
                    break;
                case RestoreTransactionsIndex:
                    HandleRestoreTransactions();
                    break;
                case PeppyIndex:
                    HandlePeppy();
                    break;
                default:
                    // Each constant from 0 to 9 has a case, so this only logs for other values.
                    Logger.Log(Logger.LogCode.SettingNotImplemented, "Settings index " + index + " not implemented!", string.Empty);
                    break;
            }
        }

        private static void HandleTos()
        {
            URLHelper.OpenURL(tosUrl);
        }

        private static void HandlePrivacy()
        {
            URLHelper.OpenURL(privacyUrl);
        }
        private void HandlePeppy()
        {
            PopupManager.ShowPU(PopupType.Peppy, OpenFlags.ClearStack, null);
        }
        private void HandleSupport()
        {
            // Places the version, cached identity id and device model ahead of the localized body
            // text of the support mail.
            string details = string.Format("Version: {0}, Player Id: {1}, Device Model: {2} \n\n{3}", Application.version, AwsCredentials.Credentials.GetCachedIdentityId(), SystemInfo.deviceModel, I2.Loc.ScriptLocalization.Get("pu_settings_supportBody"));
            string body = WWW.EscapeURL(details).Replace("+", "%20");
            URLHelper.OpenURL(supportUrl + body);
        }

        private void HandleLanguages()
        {
            PopupBase.PopupManager.ShowPU(PopupType.Languages, OpenFlags.None);
        }

        private void HandleNotifications()
        {
            // Only the flag is toggled; UpdateNotification relabels the row when
            // NotificationsEnabledChanged fires.
            UserData.Settings.NotificationsEnabled = !UserData.Settings.NotificationsEnabled;
        }

        private void HandleFB()
        {
            // Both branches pass a callback that shows the no-internet error popup; the row label
            // changes through FBChange on LoggedInChanged, not here.
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                FbHandler.Logout(() => PopupManager.ShowErrorPU(ErrorType.NoInternetConnection));
            }
            else
            {
                FbHandler.Login(null, () => PopupManager.ShowErrorPU(ErrorType.NoInternetConnection));
            }
        }

        private void HandleSocialLogin()
        {
            ThirdPartyLoginTypes socialType = UserDataBehaviour.GetSocialPlatformType();
            if(socialType == ThirdPartyLoginTypes.None)
            {
                // Nothing happens when GetSocialPlatformType reports no platform.
                return;
            }

            if (Social.localUser.authenticated)
            {
                // Signing out stores the logged-out flag, notifies the login helper and relabels
                // the row.
                GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
                UserData.Settings.ThirdPartyLoggedIn = false;
                UserData.SocialPlatformLoginChangedHelper.OnLoginChanged(false);
                SocialPlatformChange(Social.localUser.authenticated);
            }
            else
            {
                // Authenticate reports through the callback. Success stores the flag, notifies the
                // helper, relabels the row and fires the success event. Failure stores false,
                // fires the failure event with the error, logs a non-empty error and shows the
                // no-internet popup.
                GooglePlayGames.PlayGamesPlatform.Instance.SetSilentAuthentication(false);
                DataFramework.Instance.AnalyticsDataDispatcher.FireThirdPartyLoginAttempting(new AnalyticsLoginData { ThirdPartyLoginType = socialType.ToString(), AutoLogin = false }, AnalyticsFireMode.Instant);
                Social.localUser.Authenticate((success, error) =>
                {
                    UserData.Settings.ThirdPartyLoggedIn = success;
                    if (success)
                    {
                        UserData.SocialPlatformLoginChangedHelper.OnLoginChanged(true);
                        SocialPlatformChange(Social.localUser.authenticated);
                        DataFramework.Instance.AnalyticsDataDispatcher.FireThirdPartyLoginSucceeded(new AnalyticsLoginData { ThirdPartyLoginType = socialType.ToString(), AutoLogin = false }, AnalyticsFireMode.Instant);
                    }
                    else
                    {
                        DataFramework.Instance.AnalyticsDataDispatcher.FireThirdPartyLoginFailed(new AnalyticsLoginData { ThirdPartyLoginType = socialType.ToString(), AutoLogin = false, ErrorCode = error }, AnalyticsFireMode.Instant);
                        if (!error.IsNullOrEmpty())
                        {
                            Debug.LogWarning(error);
                        }
                        PopupManager.ShowErrorPU(ErrorType.NoInternetConnection);
                    }
                });
            }
        }

        private void HandleTwitter()
        {
            // The flag is cleared before the coroutine starts so an earlier response cannot end
            // it. The immediate OnTwitterResponse call then sets the flag, hides the spinner, and,
            // since the text contains none of the response keys, shows it verbatim as an Error;
            // the coroutine stops at its next check.
            receivedTwitterResponse = false;
            PopupManager.ShowSpinner = true;
            StartCoroutine(WaitForTwitterResponseOrTimeout());
            OnTwitterResponse("This option is not available on this platform.");
        }

        private void HandleRestoreTransactions()
        {
            // Shows the text through OnTwitterResponse, which only acts while
            // receivedTwitterResponse is false.
            OnTwitterResponse("This option is not available on this platform.");
        }

        private IEnumerator WaitForTwitterResponseOrTimeout()
        {
            // Counts TwitterTimeoutDuration down by each frame's deltaTime and checks the flag
            // once per frame; if three seconds pass without a response it reports TwitterTimedOut,
            // which becomes the pu_twitter_error message.
            float duration = TwitterTimeoutDuration;
            while (duration > 0f)
            {
                duration -= Time.deltaTime;
                if (receivedTwitterResponse)
                {
                    // Return if we hear back from Twitter.
                    yield break;
                }
                yield return new WaitForEndOfFrame();
            }
            // No response from Twitter in time, so report a timeout.
            OnTwitterResponse(TwitterTimedOut);
        }

        private void OnValidate()
        {
            // Runs in the editor when the component is loaded or changed, storing the git SHA in
            // the serialized field for builds without cloud build info.
            gitShaHash = BuildInfo.GetGitSHA(true);
        }
    }
}
