namespace Belrino.Mahjong.AnalyticsDataDispatching
{
    public class AnalyticsShareData : AnalyticsData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsShareData"/> class.
        /// </summary>
        public AnalyticsShareData()
        {
        }
        public string ShareType
        {
            // Reads the "shareType" key the setter writes, so both key strings must stay
            // identical.
            get { return this.GetValueOrDefault<string>("shareType"); }
            set { this.DataDict["shareType"] = new AnalyticsDataEntry<string>(value); }
        }
    }
}
