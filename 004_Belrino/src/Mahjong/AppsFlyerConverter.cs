/*
 * Turns AppsFlyer conversion JSON into analytics entries and passes the raw JSON to the lambda
 * component. Conversion errors are logged, and connection failures get their own log code. Awake
 * asserts that both serialized references are set.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using Belrino.Mahjong.AnalyticsDataDispatching;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class AppsFlyerConverter : MonoBehaviour
    {
        [SerializeField]
        private AnalyticsDataDispatcher analytics;

        [SerializeField]
        private AWSCognitoLambda lambda;

        /// <summary>
        /// The substring match is case-sensitive: an error containing "Unable to resolve" becomes
        /// AFConnectionError, and any other text keeps the code passed in.
        /// </summary>
        private static Logger.LogCode CheckForConnectionErrorAF(Logger.LogCode errorCode, string error)
        {
            string[] connectionErrors = new string[] { "failed to connect", "Unable to resolve" };

            for (int i = 0; i < connectionErrors.Length; i++)
            {
                if (error.Contains(connectionErrors[i]))
                {
                    return Logger.LogCode.AFConnectionError;
                }
            }

            return errorCode;
        }

        private void Awake()
        {
            Assert.IsTrue(analytics != null, "analytics != null");
            Assert.IsTrue(lambda != null, "lambda != null");
        }

        private void AFConversionDataReceived(object rawData)
        {
            AppsFlyerConversionData data = new AppsFlyerConversionData();

            JsonData jsonData = JsonMapper.ToObject(rawData as string);

            // Iterates the parsed object's keys; values that are null, empty or the literal text
            // null are skipped, and the rest are stored as strings.
            foreach (KeyValuePair<string, JsonData> entry in jsonData)
            {
                if (entry.Value == null)
                {
                    continue;
                }

                string str = entry.Value.ToString();

                if (string.IsNullOrEmpty(str) || str == "null")
                {
                    continue;
                }

                data.DataDict[entry.Key] = new AnalyticsDataEntry<string>(str);
            }

            // The filtered entries are fired at once, then the unfiltered JSON, nulls included,
            // goes to the lambda.
            analytics.FireAppsFlyerConversionDataCollected(data, AnalyticsFireMode.Instant);
            lambda.AppsFlyerConversionData = jsonData;
        }

        private void AFConversionDataErrorReceived(object rawData)
        {
            Logger.LogCode logCode = CheckForConnectionErrorAF(Logger.LogCode.AFConversionDataError, rawData.ToString());

            Logger.Log(logCode, "Error: " + rawData, string.Empty);
        }
    }
}
