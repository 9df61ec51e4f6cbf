// Stand-in for the AWS SDK's process-wide settings (Amazon.AWSConfigs and its logging options). The stand-in clients
// send nothing over a network, so the settings are only held.
namespace Amazon
{
    public static class AWSConfigs
    {
        public enum HttpClientOption { UnityWebRequest }

        static readonly LoggingConfig loggingConfig = new LoggingConfig();

        public static LoggingConfig LoggingConfig { get { return loggingConfig; } }
        public static HttpClientOption HttpClient { get; set; }
    }

    public class LoggingConfig
    {
        public Util.LoggingOptions LogTo { get; set; }
        public bool LogMetrics { get; set; }
        public Util.ResponseLoggingOption LogResponses { get; set; }
        public Util.LogMetricsFormatOption LogMetricsFormat { get; set; }
    }
}

namespace Amazon.Util
{
    public enum LoggingOptions { None }
    public enum ResponseLoggingOption { Never }
    public enum LogMetricsFormatOption { Standard }
}
