/*
 * Analytics payload holding the offered product's id as a string entry under the key productId in
 * the inherited DataDict.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
    public class AnalyticsOfferData : AnalyticsData
    {
        public AnalyticsOfferData()
        {
        }

        public string ProductId
        {
            get { return this.GetValueOrDefault<string>("productId"); }
            set { this.DataDict["productId"] = new AnalyticsDataEntry<string>(value); }
        }
    }
}
