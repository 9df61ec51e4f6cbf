/*
 * Calls AWS Lambda functions for the game and sends each result to the caller's result, error or
 * exception callback. Each public wrapper builds a small JsonData object and passes it, with a
 * function name from the Lambdas asset loaded in Start, to RunLambdaFunction. RunLambdaFunction
 * adds device, version, language, progress and analytics-session fields to the payload before it
 * invokes the function. The Lambda client and the client-context JSON are built on first use and
 * cached, and the cached context is dropped when the app loses focus. Static flags shared with the
 * static LogAWSError decide when the time-mismatch error popup may appear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using Amazon.Lambda;
using Amazon.Lambda.Model;
using Amazon.MobileAnalytics.MobileAnalyticsManager.Internal;
using Amazon.Runtime;
using I2.Loc;
using LitJson;
using UnityEngine;
using UnityEngine.Assertions;
using Belrino.Mahjong.AnalyticsDataDispatching;

namespace Belrino.Mahjong
{
    public class AWSCognitoLambda : MonoBehaviour
    {
        public delegate void LambdaResultHandler(JsonData result);

        public delegate void LambdaErrorHandler(JsonData error);

        public delegate void LambdaExceptionHandler(Exception exception);

        public delegate void BuyGoodsAsyncHandler(JsonData receipt, LambdaResultHandler onResult, LambdaErrorHandler onError = null, LambdaExceptionHandler onException = null);

        /// <summary>
        /// Asset name passed to LoadLambdas in Start. The Lambdas object it yields supplies every
        /// function name the wrappers below invoke.
        /// </summary>
        private const string LambdasFileName = "lambdaAsset";

        /// <summary>
        /// Compared in the Client getter with the AWS SDK assembly versions, because
        /// GetCurrentClientContext reads and writes non-public members of those assemblies by
        /// reflection. A mismatch is reported through Unity's Assert, and the client is created
        /// either way.
        /// </summary>
        private const string ExpectedMobileAnalyticsAssemblyVersion = "3.3.0.0";
        private const string ExpectedCoreAssemblyVersion = "3.3.0.0";
        /// <summary>
        /// Names of the non-public property and field that GetCurrentClientContext reaches by
        /// reflection.
        /// </summary>
        private const string SessionPropertyName = "Session";
        private const string CustomFieldName = "_custom";

        [SerializeField]
        private AnalyticsDataDispatcher analytics;

        [SerializeField]
        private AWSCognitoCredentials awsCredentials;

        [SerializeField]
        private CredentialsObject credentialsObject;

        [SerializeField]
        private GameConfigBehaviour gameConfig;

        [SerializeField]
        private OnlineLogger onlineLogger;

        /// <summary>
        /// Static so that the static LogAWSError can set it. It is set when an AWS error says
        /// credentials have already expired, and cleared when the popup is shown or when focus
        /// returns.
        /// </summary>
        private static bool DetectedTimeMismatch;
        /// <summary>
        /// Gates the time-mismatch popup. It stays false until Start has waited past the title and
        /// loading screens, and again for 0.3 seconds after focus returns.
        /// </summary>
        private static bool AllowTimePu = false;
        /// <summary>
        /// Becomes true once Start's wait ends. Before that, regaining focus does not restart the
        /// popup delay.
        /// </summary>
        private bool startFinished;
        private Coroutine reallowTimePuRoutine;
        private Lambdas lambdas;

        private AmazonLambdaClient client;

        // Called whenever the server is seen (after application startup).
        public event EventHandler ServerSeen;
        /// <summary>
        /// Reset to false when focus is lost, so the next response after returning raises
        /// ServerSeen again.
        /// </summary>
        private bool hadSeenServerThisSession;

        /// <summary>
        /// Cleared on focus loss so that the next request rebuilds the context with the
        /// then-current analytics session ID.
        /// </summary>
        private JsonData cachedClientContextJson;

        /// <summary>
        /// When set, this is attached to every Lambda payload under "appsFlyerConversionData".
        /// </summary>
        public JsonData AppsFlyerConversionData { get; set; }

        public bool HadSeenServerThisSession
        {
            get { return hadSeenServerThisSession; }
            // ServerSeen is raised only on a false-to-true change. For example, two responses in a
            // row raise it once. After focus loss sets the flag to false, the next response raises
            // it again.
            private set
            {
                bool first = value && !hadSeenServerThisSession;
                hadSeenServerThisSession = value;
                if (first && ServerSeen != null)
                {
                    ServerSeen(this, EventArgs.Empty);
                }
            }
        }

        public string PlatformInformation
        {
            // Fixed value sent as the "platform" field of every request.
            get { return "Android"; }
        }

        /// <summary>
        /// Built once, on the first request, from the Cognito credentials and the configured
        /// region. The SDK version checks run just before creation, and a failure inside them is
        /// only logged.
        /// </summary>
        private AmazonLambdaClient Client
        {
            get
            {
                if (client == null)
                {
                    try
                    {
                        Type analyticsR = analytics.MobileAnalyticsManager.GetType();
                        Assert.IsTrue(ExpectedMobileAnalyticsAssemblyVersion.Equals(analyticsR.Assembly.GetName().Version.ToString()), "AWSSDK.MobileAnalytics.dll has been updated. Update this version check also!");
                        Type clientContextR = analytics.ClientContext.GetType();
                        Assert.IsTrue(ExpectedCoreAssemblyVersion.Equals(clientContextR.Assembly.GetName().Version.ToString()), "AWSSDK.Core.dll has been updated. Update this version check also!");
                    }
                    catch (Exception e)
                    {
                        onlineLogger.EnqueueLog(e);
                    }

                    client = new AmazonLambdaClient(awsCredentials.Credentials, AWSConfiguration.Region);
                }

                return client;
            }
        }

        /// <summary>
        /// GetCurrentClientContext returns null on failure. A null result leaves the cache empty,
        /// so the next request tries the reflection read again.
        /// </summary>
        private JsonData ClientContextJson
        {
            get
            {
                if (cachedClientContextJson == null)
                {
                    cachedClientContextJson = GetCurrentClientContext();
                }

                return cachedClientContextJson;
            }
        }

        /// <summary>
        /// Maps known AWS failure shapes to specific log codes, and the first matching check wins.
        /// Anything unmatched is logged with the caller's defaults. The text checks call Contains
        /// on defaultDetails, so it must not be null.
        /// </summary>
        public static void LogAWSError(Exception e, Logger.LogCode defaultIdentifier, string defaultMessage = "", string defaultDetails = "")
        {
            ArgumentNullException argumentNullException = e as ArgumentNullException;
            if (argumentNullException != null)
            {
                // Matched by parameter name only.
                if (argumentNullException.ParamName == "baseStream")
                {
                    Logger.Log(Logger.LogCode.AWSBaseStreamNullException, "ArgumentNullException(baseStream) while AWS operation:" + e, string.Empty);
                    return;
                }

                // The parameter name is not checked here; the exception's full text, including its
                // stack trace, is searched for "GetLogger" instead.
                if (argumentNullException.ToString().Contains("GetLogger"))
                {
                    Logger.Log(Logger.LogCode.AWSLoggerTypeNullException, "ArgumentNullException(loggerType) while AWS operation:" + e, string.Empty);
                    return;
                }
            }

            WebException webException = e as WebException;
            if (webException != null && webException.Status == WebExceptionStatus.ConnectFailure)
            {
                Logger.Log(Logger.LogCode.AWSConnectFailureWebException, "WebException(ConnectFailure) while AWS operation:" + e, string.Empty);
                return;
            }

            AmazonUnmarshallingException amazonUnmarshallingException = e as AmazonUnmarshallingException;
            // Either the exception type or the detail text marks the failure as a network problem.
            if (defaultDetails.Contains("Failed to read request bytes") || amazonUnmarshallingException != null)
            {
                Logger.Log(Logger.LogCode.AWSNetworkProblem, defaultDetails, string.Empty);
                return;
            }

            // Expired-credential failures are treated as a device clock mismatch. The flag is set
            // first, so if HandleTimeMismatch cannot show the popup yet, Start can still find the
            // flag later.
            if (defaultDetails.Contains("credentials have already expired"))
            {
                DetectedTimeMismatch = true;
                HandleTimeMismatch();
                Logger.Log(Logger.LogCode.AWSSignatureError, defaultDetails, string.Empty);
                return;
            }

            // Lower-casing lets both "Signature" and "signature" match.
            if (defaultDetails.ToLowerInvariant().Contains("signature") ||
                defaultDetails.Contains("The security token included in the request is expired"))
            {
                Logger.Log(Logger.LogCode.AWSSignatureError, defaultDetails, string.Empty);
                return;
            }

            Logger.Log(defaultIdentifier, defaultMessage, defaultDetails);
        }

        /// <summary>
        /// Shows the popup only when it is allowed and the player is not on the game board.
        /// Clearing both flags limits it to one popup until AllowTimePu is set again. Otherwise
        /// both flags are left unchanged.
        /// </summary>
        private static void HandleTimeMismatch()
        {
            if (AllowTimePu && DataFramework.Instance.ScreenObserver.Current != Screens.GameBoard)
            {
                AllowTimePu = false;
                DetectedTimeMismatch = false;
                PopupManager.Instance.ShowErrorPU(ErrorType.TimeMismatch);
            }
        }

        /// <summary>
        /// On focus loss it drops the cached context and resets the server-seen state. On focus
        /// return after startup it blocks the popup, forgets any earlier mismatch and restarts the
        /// short delay.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus)
            {
                cachedClientContextJson = null;
                HadSeenServerThisSession = false;
            }
            else if (startFinished)
            {
                // Stopping the earlier delay keeps a quick lose-and-regain of focus from
                // re-enabling the popup too early.
                if (reallowTimePuRoutine != null)
                {
                    StopCoroutine(reallowTimePuRoutine);
                }
                AllowTimePu = false;
                DetectedTimeMismatch = false;
                // Wait a bit before allowing time mismatch popup, so other delayed failures from before
                // (if the app lost focus because of that) don't immediately trigger showing it after
                // the app regains focus.
                reallowTimePuRoutine = StartCoroutine(ReallowTimeMismatchPu());
            }
        }

        /// <summary>
        /// WaitForSeconds counts scaled game time, so a time scale of 0 would hold the popup back.
        /// </summary>
        private IEnumerator ReallowTimeMismatchPu()
        {
            yield return new WaitForSeconds(0.3f);
            AllowTimePu = true;
        }

        /// <summary>
        /// Every serialized reference checked here is used without a null check later.
        /// </summary>
        private void Awake()
        {
            Assert.IsTrue(awsCredentials != null, "awsCredentials != null");
            Assert.IsTrue(analytics != null, "analytics != null");
            Assert.IsTrue(credentialsObject != null, "credentialsObject != null");
            Assert.IsTrue(gameConfig != null, "gameConfig != null");
            Assert.IsTrue(onlineLogger != null, "onlineLogger != null");
        }

        /// <summary>
        /// Runs as a coroutine. It loads the function names first, which the public wrappers depend
        /// on, then polls once per frame until the title and loading screens are gone.
        /// </summary>
        private IEnumerator Start()
        {
            lambdas = LoadLambdas(LambdasFileName);
            Assert.IsTrue(lambdas != null, "lambdas != null");
            while (DataFramework.Instance.ScreenObserver.Current == Screens.Title ||
                   DataFramework.Instance.ScreenObserver.Current == Screens.Loading)
            {
                yield return null;
            }

            startFinished = true;
            AllowTimePu = true;
            // Handles a mismatch that LogAWSError recorded while the popup was still blocked
            // during startup.
            if (DetectedTimeMismatch)
            {
                HandleTimeMismatch();
            }
        }

        private static Lambdas LoadLambdas(string file)
        {
            JsonData jdata = Encryption.GetCheckedJsonData(file);
            return Lambdas.CreateFromJson(jdata);
        }

        /// <summary>
        /// Reads the non-public Session property of the analytics manager. It then replaces the
        /// client context's private _custom field with a dictionary holding only session_id, and
        /// parses the context's own JSON string into JsonData. Any failure, such as a renamed
        /// member, is logged and returns null.
        /// </summary>
        private JsonData GetCurrentClientContext()
        {
            // Really hacky way to read client context from analytics manager's internals and insert
            // a session ID into it.
            try
            {
                Type sessionType = analytics.MobileAnalyticsManager.GetType();
                var sessionFlags = BindingFlags.NonPublic | BindingFlags.Instance;
                PropertyInfo sessionProperty = sessionType.GetProperty(SessionPropertyName, sessionFlags);
                object sessionPropertyValue = sessionProperty.GetValue(analytics.MobileAnalyticsManager, null);
                Assert.IsTrue(sessionPropertyValue is Session, "sessionPropertyValue is Session");
                Session session = (Session)sessionPropertyValue;

                Type contextType = analytics.ClientContext.GetType();
                var contextFlags = BindingFlags.NonPublic | BindingFlags.Instance;
                FieldInfo customField = contextType.GetField(CustomFieldName, contextFlags);
                var fieldValue = new Dictionary<string, string>()
                {
                    { "session_id", session.SessionId },
                };
                customField.SetValue(analytics.ClientContext, fieldValue);
           
                return JsonMapper.ToObject(analytics.ClientContext.ToJsonString());
            }
            catch (Exception ex)
            {
                onlineLogger.EnqueueLog(ex);
                return null;
            }
        }

        /// <summary>
        /// Checks connectivity and credentials, enriches the payload, and then invokes the function
        /// asynchronously. The outcome reaches exactly one callback: onResult for success, onError
        /// for a function error or no internet, and onException for an SDK exception or credentials
        /// that are not ready.
        /// </summary>
        private void RunLambdaFunction(
            string function,
            JsonData parameters,
            LambdaResultHandler onResult,
            LambdaErrorHandler onError = null,
            LambdaExceptionHandler onException = null)
        {
            Assert.IsFalse(string.IsNullOrEmpty(function), "string.IsNullOrEmpty(function)");
            Assert.IsTrue(parameters != null, "parameters != null");

            // With no network, nothing is sent, and only onError receives a synthetic error
            // object. If onError is null, the call ends silently.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                if (onError != null)
                {
                    var noInternet = new JsonData();
                    noInternet["errorType"] = "no Internet Connection Error";
                    noInternet["errorMessage"] = "The internet is currently not reachable.";
                    onError(noInternet);
                }

                return;
            }

            // Credentials not ready are reported only through onException, not onError.
            if (!awsCredentials.CredentialsReady)
            {
                if (onException != null)
                {
                    onException(new Exception("Credentials not ready"));
                }

                return;
            }

            // These fields are written into the caller's own object and overwrite any keys of the
            // same name it already had.
            parameters["clientDeviceModel"] = SystemInfo.deviceModel;
            parameters["clientVersion"] = Application.version;
            parameters["platform"] = PlatformInformation;
            if (ClientContextJson != null)
            {
                parameters["clientContext"] = ClientContextJson;
            }

            if (AppsFlyerConversionData != null)
            {
                parameters["appsFlyerConversionData"] = AppsFlyerConversionData;
            }

            // Converts the highest reached level to a 1-based absolute number. For example,
            // absolute index 0 is sent as 1.
            parameters["progressLevelNumber"] = DataFramework.Instance.GameConfig.Worlds.GetAbsoluteLevelIndex(
                DataFramework.Instance.UserData.Progress.Max) + 1;
            parameters["gameLanguage"] = LocalizationManager.CurrentLanguage;
            parameters["tileSets"] = DataFramework.Instance.UserData.Progress.OwnedTileSets;

            InvokeRequest request = new InvokeRequest();
            request.FunctionName = function;
            // Falls back to an empty JSON object if serialization yields an empty string.
            request.Payload = string.IsNullOrEmpty(parameters.ToJson()) ? "{}" : parameters.ToJson();

            Client.InvokeAsync(request, responseObject =>
            {
                // Set before the exception check, so a call that fails still counts as having seen
                // the server.
                HadSeenServerThisSession = true;
                if (responseObject.Exception == null)
                {
                    var response = responseObject.Response;
                    // The payload is decoded as UTF-8 before JSON parsing.
                    string returnedString = Encoding.UTF8.GetString(response.Payload.ToArray());
                    // An empty body or the literal "null" becomes an empty JsonData, so handlers
                    // never receive null.
                    var results = string.IsNullOrEmpty(returnedString) || returnedString == "null" ? new JsonData() : JsonMapper.ToObject(returnedString);
                    // An empty FunctionError means the function ran successfully.
                    if (string.IsNullOrEmpty(response.FunctionError))
                    {
                        if (onResult != null)
                        {
                            onResult(results);
                        }
                    }
                    else
                    {
                        // "Unhandled" errors are split into time-outs and other unhandled errors
                        // by searching the serialized result text.
                        if (response.FunctionError.Equals("Unhandled"))
                        {
                            // a time-out is logged under its own code
                            var identifier = results.ToJson().Contains("timed out") ? Logger.LogCode.AWSTimedOutError : Logger.LogCode.AWSLambdaUnhandledError;
                            Logger.Log(identifier, "Error in function " + function, results.ToJson());
                        }
                        else
                        {
                            Logger.LogCode identifier = Logger.LogCode.AWSLambdaError;
                            // Classification works by substring search on the serialized result.
                            // Receipt validation is checked first, then the client-handled list,
                            // and anything else stays generic. For example, a body containing
                            // "AccountError" is logged as a client-handled error.
                            if (results.ToJson().Contains("ReceiptValidationError"))
                            {
                                identifier = Logger.LogCode.AWSLambdaValidationError;
                            }
                            else
                            {
                                var clientHandledErrors = new[] { "ReceiptUsedError", "SpinNotRedeemableError", "AccountError" };
                                if (clientHandledErrors.Any(e => results.ToJson().Contains(e)))
                                {
                                    identifier = Logger.LogCode.AWSLambdaClientHandledError;
                                }
                            }

                            Logger.Log(identifier, "Error in function " + function, results.ToJson());
                        }

                        // Runs for both function-error branches, after logging.
                        if (onError != null)
                        {
                            onError(results);
                        }
                    }
                }
                else
                {
                    // The exception text is passed as the details, so LogAWSError's text checks
                    // can recognise network, expiry and signature failures.
                    LogAWSError(
                        responseObject.Exception,
                        Logger.LogCode.AWSLambdaException,
                        "Exception in function " + function,
                        responseObject.Exception.ToString()
                    );
                    if (onException != null)
                    {
                        onException(responseObject.Exception);
                    }
                }
            }, null);
        }

        public void AskFriendsAsync(
            IList<string> userIds,
            string fromId,
            LambdaResultHandler onResult,
            LambdaErrorHandler onError = null,
            LambdaExceptionHandler onException = null)
        {
            var parameters = new JsonData();
            // Serialized and re-parsed so that the list becomes a JSON array inside the payload.
            parameters["userIds"] = JsonMapper.ToObject(Json.Serialize(userIds));
            parameters["fromId"] = fromId;
            RunLambdaFunction(lambdas.AskFriendsARN, parameters, onResult, onError, onException);
        }

        public void GetConfigurationAsync(
            LambdaResultHandler onResult,
            LambdaErrorHandler onError = null,
            LambdaExceptionHandler onException = null)
        {
            var parameters = new JsonData();
            // The store is sent as the enum's integer value.
            parameters["storeType"] = (int)GetStoreType();
            RunLambdaFunction(lambdas.GetConfigurationARN, parameters, onResult, onError, onException);
        }

        public void GetFriendsProgressAsync(
            string accessToken,
            LambdaResultHandler onResult,
            LambdaErrorHandler onError = null,
            LambdaExceptionHandler onException = null)
        {
            var parameters = new JsonData();
            parameters["accessToken"] = accessToken;
            RunLambdaFunction(lambdas.GetFriendsProgressARN, parameters, onResult, onError, onException);
        }

        public void SendHeartAsync(
            string userId,
            string fromId,
            LambdaResultHandler onResult,
            LambdaErrorHandler onError = null,
            LambdaExceptionHandler onException = null)
        {
            // Wraps the single recipient into a one-element array.
            SendHeartsAsync(new string[] { userId }, fromId, onResult, onError, onException);
        }

        public void SendHeartsAsync(
            string[] userIds,
            string fromId,
            LambdaResultHandler onResult,
            LambdaErrorHandler onError = null,
            LambdaExceptionHandler onException = null)
        {
            var parameters = new JsonData();
            // The array goes under the key "userId", as this function's payload expects.
            parameters["userId"] = JsonMapper.ToObject(Json.Serialize(userIds));
            parameters["fromId"] = fromId;
            RunLambdaFunction(lambdas.SendHeartARN, parameters, onResult, onError, onException);
        }

        public void sendSNSTokenAsync(
            string token,
            LambdaResultHandler onResult,
            LambdaErrorHandler onError = null,
            LambdaExceptionHandler onException = null)
        {
            var parameters = new JsonData();
            parameters["token"] = token;
            RunLambdaFunction(lambdas.SendSNSTokenARN, parameters, onResult, onError, onException);
        }

        public void ThirdPartyLogin(
            ThirdPartyLoginTypes thirdPartyType,
            string thirdPartyId,
            string thirdPartyToken,
            LambdaResultHandler onResult,
            LambdaErrorHandler onError = null,
            LambdaExceptionHandler onException = null)
        {
            var parameters = new JsonData();
            parameters["thirdPartyType"] = (int)thirdPartyType;
            parameters["thirdPartyId"] = thirdPartyId;
            // The token key is left out entirely when the token is null or empty.
            if (!string.IsNullOrEmpty(thirdPartyToken))
            {
                parameters["thirdPartyToken"] = thirdPartyToken;
            }

            RunLambdaFunction(lambdas.ThirdPartyLoginARN, parameters, onResult, onError, onException);
        }

        public void SyncUserProgress(
            JsonData userProgress,
            LambdaResultHandler onResult,
            LambdaErrorHandler onError = null,
            LambdaExceptionHandler onException = null)
        {
            var parameters = new JsonData();
            parameters["dataObject"] = userProgress;
            RunLambdaFunction(lambdas.SyncUserProgressARN, parameters, onResult, onError, onException);
        }

        public void UpdateUserProgress(
            JsonData userProgress,
            int? absoluteLevelIndex,
            int? score,
            LambdaResultHandler onResult,
            LambdaErrorHandler onError = null,
            LambdaExceptionHandler onException = null)
        {
            var parameters = new JsonData();
            parameters["dataObject"] = userProgress;
            // Optional values are added only when present.
            if (absoluteLevelIndex != null)
                parameters["absoluteLevelIndex"] = absoluteLevelIndex.Value;
            if (score != null)
                parameters["score"] = score.Value;
            RunLambdaFunction(lambdas.UpdateUserProgressARN, parameters, onResult, onError, onException);
        }

        public void GetInbox(string accessToken, LambdaResultHandler onResult, LambdaErrorHandler onError = null, LambdaExceptionHandler onException = null)
        {
            var parameters = new JsonData();
            parameters["accessToken"] = accessToken;

            RunLambdaFunction(lambdas.GetInboxARN, parameters, onResult, onError, onException);
        }

        public void GetLeaderboardRanking(LambdaResultHandler onResult, LambdaErrorHandler onError = null, LambdaExceptionHandler onException = null)
        {
            var parameters = new JsonData();
            RunLambdaFunction(lambdas.GetLeaderboardRankingARN, parameters, onResult, onError, onException);
        }

        public void GetLevelRanking(int absoluteLevelIndex, int? count, LambdaResultHandler onResult, LambdaErrorHandler onError = null, LambdaExceptionHandler onException = null)
        {
            var parameters = new JsonData();
            parameters["absoluteLevelIndex"] = absoluteLevelIndex;
            // Asks for 20 entries when no count is given.
            parameters["count"] = count ?? 20;
            RunLambdaFunction(lambdas.GetLevelRankingARN, parameters, onResult, onError, onException);
        }

        public void RedeemGiftCode(string giftCode, LambdaResultHandler onResult, LambdaErrorHandler onError = null, LambdaExceptionHandler onException = null)
        {
            var parameters = new JsonData();
            parameters["giftCode"] = giftCode;

            RunLambdaFunction(lambdas.RedeemGiftCodeARN, parameters, onResult, onError, onException);
        }

        public void SyncUserProfile(BaseProfile userProfile, LambdaResultHandler onResult, LambdaErrorHandler onError = null, LambdaExceptionHandler onException = null)
        {
            var parameters = new JsonData();
            // The profile is serialized and re-parsed into JsonData, and omitted when null.
            if (userProfile != null)
            {
               parameters["profile"] = JsonMapper.ToObject(JsonMapper.ToJson(userProfile));
            }
            RunLambdaFunction(lambdas.SyncUserProfileARN, parameters, onResult, onError, onException);
        }

        public void StoreBuyGoodsAsync(JsonData receipt,
            string isoCurrencyCode,
            LambdaResultHandler onResult,
            LambdaErrorHandler onError = null,
            LambdaExceptionHandler onException = null)
        {
            JsonData parameters = new JsonData();
            parameters["storeType"] = (int)GetStoreType();
            parameters["isoCurrencyCode"] = isoCurrencyCode;
            parameters["receipt"] = receipt;
            RunLambdaFunction(lambdas.StoreBuyGoodsARN, parameters, onResult, onError, onException);
        }

        public void OnlineLoggerAsync(
            JsonData parameters,
            LambdaResultHandler onResult = null,
            LambdaErrorHandler onError = null,
            LambdaExceptionHandler onException = null)
        {
            // When the online logger is disabled in the game configuration, nothing is sent and no
            // callback is ever called. A null parameters object is replaced with an empty one.
            if (gameConfig.GameConfiguration.useOnlineLogger)
            {
                RunLambdaFunction(lambdas.OnlineLoggerARN, parameters ?? new JsonData(), onResult, onError, onException);
            }
        }

        #region Android Specific

        /// <summary>
        /// Google Play and Amazon Appstore map to their own store types, and any other Android
        /// store gives StoreTypes.None.
        /// </summary>
        public static StoreTypes GetStoreType()
        {
            if (AndroidStoreHelper.AndroidStore == UnityEngine.Purchasing.AndroidStore.GooglePlay)
            {
                return StoreTypes.GooglePlayStore;
            }

            if (AndroidStoreHelper.AndroidStore == UnityEngine.Purchasing.AndroidStore.AmazonAppStore)
            {
                return StoreTypes.AmazonAppStore;
            }

            return StoreTypes.None;
        }

        #endregion Android Specific
    }
}
