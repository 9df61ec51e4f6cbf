
/*
 * Carries virtual product analytics fields over DataDict. It uses the same keys and types as the
 * matching properties of AnalyticsIAPData ("itemPrice" as decimal?, and "productId" and
 * "errorCode" as strings).
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	public class AnalyticsVirtualProductData : AnalyticsData
	{
        #region Public Properties
        public decimal? ItemPrice 
        { 
            get {return GetValueOrDefault<decimal?>("itemPrice");} 
            set{ DataDict["itemPrice"] = new AnalyticsDataEntry<decimal?>(value);} 
        }

        public string ProductId 
        { 
            get {return GetValueOrDefault<string>("productId");} 
            set{ DataDict["productId"] = new AnalyticsDataEntry<string>(value);} 
        }

        public string ErrorCode 
        { 
            get {return GetValueOrDefault<string>("errorCode");} 
            set{ DataDict["errorCode"] = new AnalyticsDataEntry<string>(value);} 
        }
        #endregion Public Properties
	}
}
