/*
 * Adds world, type and hash strings to the base analytics payload. Each getter reads through
 * GetValueOrDefault, and each setter stores a new AnalyticsDataEntry in the shared DataDict under
 * a fixed lowercase key.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
    public class AnalyticsAssetBundleData : AnalyticsData
    {
        public string World
        {
            get { return GetValueOrDefault<string>("world"); }
            set { DataDict["world"] = new AnalyticsDataEntry<string>(value); }
        }

        public string Type
        {
            get { return GetValueOrDefault<string>("type"); }
            set { DataDict["type"] = new AnalyticsDataEntry<string>(value); }
        }

        public string Hash
        {
            get { return GetValueOrDefault<string>("hash"); }
            set { DataDict["hash"] = new AnalyticsDataEntry<string>(value); }
        }
    }
}
