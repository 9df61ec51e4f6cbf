
/*
 * Carries in-app purchase analytics fields as typed properties over DataDict, each bound to one
 * literal camelCase key. Prices and profit are decimal?, the count and tier are int?, and the
 * purchase flags are bool?. Every setter stores a fresh AnalyticsDataEntry of the matching
 * nullable type. The keys "itemPrice", "productId" and "errorCode" are also used by
 * AnalyticsVirtualProductData, so both classes write those fields under identical names.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	public class AnalyticsIAPData : AnalyticsData
	{
	    #region Public Properties
        public string Currency 
        { 
            get {return GetValueOrDefault<string>("currency");} 
            set{ DataDict["currency"] = new AnalyticsDataEntry<string>(value);} 
        }

        /// <summary>
        /// Uses decimal? rather than a floating type, so a price such as 4.99 is kept exactly as
        /// given, with no binary rounding.
        /// </summary>
        public decimal? ItemPrice 
        { 
            get {return GetValueOrDefault<decimal?>("itemPrice");} 
            set{ DataDict["itemPrice"] = new AnalyticsDataEntry<decimal?>(value);} 
        }

        /// <summary>
        /// Kept in its own key beside ItemPrice. The class does no conversion: the caller supplies
        /// both amounts.
        /// </summary>
        public decimal? EuroItemPrice 
        { 
            get {return GetValueOrDefault<decimal?>("euroItemPrice");} 
            set{ DataDict["euroItemPrice"] = new AnalyticsDataEntry<decimal?>(value);} 
        }

        public decimal? NetProfitEuro 
        { 
            get {return GetValueOrDefault<decimal?>("netProfitEuro");} 
            set{ DataDict["netProfitEuro"] = new AnalyticsDataEntry<decimal?>(value);} 
        }

        public int? Quantity 
        { 
            get {return GetValueOrDefault<int?>("quantity");} 
            set{ DataDict["quantity"] = new AnalyticsDataEntry<int?>(value);} 
        }

        /// <summary>
        /// A plain string kept apart from the numeric ItemPrice. Whatever text the caller passes,
        /// including currency symbols, is stored unchanged.
        /// </summary>
        public string ItemPriceFormatted 
        { 
            get {return GetValueOrDefault<string>("itemPriceFormatted");} 
            set{ DataDict["itemPriceFormatted"] = new AnalyticsDataEntry<string>(value);} 
        }

        public string ProductId 
        { 
            get {return GetValueOrDefault<string>("productId");} 
            set{ DataDict["productId"] = new AnalyticsDataEntry<string>(value);} 
        }

        public string TransactionId 
        { 
            get {return GetValueOrDefault<string>("transactionId");} 
            set{ DataDict["transactionId"] = new AnalyticsDataEntry<string>(value);} 
        }

        public string ErrorCode 
        { 
            get {return GetValueOrDefault<string>("errorCode");} 
            set{ DataDict["errorCode"] = new AnalyticsDataEntry<string>(value);} 
        }

        /// <summary>
        /// Both purchase flags are bool?, so null can be stored as a third value alongside true and
        /// false.
        /// </summary>
        public bool? IsPurchaseRestoration 
        { 
            get {return GetValueOrDefault<bool?>("isPurchaseRestoration");} 
            set{ DataDict["isPurchaseRestoration"] = new AnalyticsDataEntry<bool?>(value);} 
        }

        public bool? IsTestPurchase 
        { 
            get {return GetValueOrDefault<bool?>("isTestPurchase");}
            set{ DataDict["isTestPurchase"] = new AnalyticsDataEntry<bool?>(value);}
        }

        public int? Tier 
        { 
            get {return GetValueOrDefault<int?>("tier");}
            set{ DataDict["tier"] = new AnalyticsDataEntry<int?>(value);}
        }
        #endregion Public Properties
	}
}
