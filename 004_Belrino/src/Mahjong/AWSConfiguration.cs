/*
 * Holds AWS SDK logging, HTTP client and default region settings that Unity can serialize and edit
 * in the Inspector, and copies them into the SDK's process-wide AWSConfigs when ApplyConfiguration
 * is called. Until that call, the SDK keeps its own settings and the static Region keeps its
 * USEast1 initial value. DefaultConfig is a ready preset with all logging turned off and
 * UnityWebRequest as the HTTP client.
 */
using System;
using Amazon;
using Amazon.Util;
using UnityEngine;

namespace Belrino.Mahjong
{
    [Serializable]
    public class AWSConfiguration
    {
        [SerializeField]
        private LoggingOptions logTo;

        [SerializeField]
        private bool logMetrics;

        [SerializeField]
        private ResponseLoggingOption logResponses;

        [SerializeField]
        private LogMetricsFormatOption logMetricsFormat;

        /// <summary>
        /// There is no public property for this field, so it can only be set through serialization
        /// or an object initializer inside this class.
        /// </summary>
        [SerializeField]
        private AWSConfigs.HttpClientOption httpClient = AWSConfigs.HttpClientOption.UnityWebRequest;

        [SerializeField]
        private RegionEndpoint defaultRegion = RegionEndpoint.USEast1;

        /// <summary>
        /// Static and shared by every instance. ApplyConfiguration overwrites it with that
        /// instance's defaultRegion, so the most recent instance applied decides its value.
        /// </summary>
        public static RegionEndpoint Region = RegionEndpoint.USEast1;

        public static AWSConfiguration DefaultConfig = new AWSConfiguration()
        {
            logTo = LoggingOptions.None,
            logMetrics = false,
            logResponses = ResponseLoggingOption.Never,
            logMetricsFormat = LogMetricsFormatOption.Standard,
            httpClient = AWSConfigs.HttpClientOption.UnityWebRequest,
            defaultRegion = RegionEndpoint.USEast1,
        };

        public LoggingOptions LogTo
        {
            get { return logTo; }
            set { logTo = value; }
        }

        public bool LogMetrics
        {
            get { return logMetrics; }
            set { logMetrics = value; }
        }

        public ResponseLoggingOption LogResponses
        {
            get { return logResponses; }
            set { logResponses = value; }
        }

        public LogMetricsFormatOption LogMetricsFormat
        {
            get { return logMetricsFormat; }
            set { logMetricsFormat = value; }
        }

        public RegionEndpoint DefaultRegion
        {
            get { return defaultRegion; }
            set { defaultRegion = value; }
        }

        /// <summary>
        /// Changes global SDK state rather than anything owned by this instance, so applying a
        /// second configuration replaces the first one's logging, client and region.
        /// </summary>
        public void ApplyConfiguration()
        {
            var loggingConfig = AWSConfigs.LoggingConfig;
            loggingConfig.LogTo = logTo;
            loggingConfig.LogMetrics = logMetrics;
            loggingConfig.LogResponses = logResponses;
            loggingConfig.LogMetricsFormat = logMetricsFormat;
            AWSConfigs.HttpClient = httpClient;

            Region = defaultRegion;
        }
    }
}
