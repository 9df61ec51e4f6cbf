/*
 * Packs the goods from a received item or gift into an analytics payload. Each value is stored in
 * the base class's DataDict under a fixed lower-camel-case key. The constructor records the reason
 * and product id as given. It copies each of the eight goods counts only when that count is
 * positive, so zero counts are null and treated as absent. GiftEffect builds one of these when
 * granting a gift and fires it only if HasAnySendableData is true.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
    public class AnalyticsItemReceivedData : AnalyticsData
    {


        /// <summary>
        /// If goods is null, none of the amount entries is written. Reason and ProductId are always
        /// written, even when they are null.
        /// </summary>
        public AnalyticsItemReceivedData(GameConfiguration.Product.Goods goods, string reason, string productId = null)
        {
            this.Reason = reason;
            this.ProductId = productId;

            if(goods != null)
            {
                // A count above zero is kept and anything else becomes null. For example,
                // gold.count 50 gives 50, while 0 or a negative count gives null. The same rule
                // applies to the seven lines below.
                this.GoldReceivedAmount = goods.gold.count > 0 ? goods.gold.count : (int?)null;
                this.BoostBombsReceivedAmount = goods.boostBombs.count > 0 ? goods.boostBombs.count : (int?)null;
                this.BoostHighlightReceivedAmount = goods.boostHighlight.count > 0 ? goods.boostHighlight.count : (int?)null;
                this.BoostScoreReceivedAmount = goods.boostScore.count > 0 ? goods.boostScore.count : (int?)null;
                this.PowerUpBombReceivedAmount = goods.powerUpBomb.count > 0 ? goods.powerUpBomb.count : (int?)null;
                this.PowerUpHintReceivedAmount = goods.powerUpHint.count > 0 ? goods.powerUpHint.count : (int?)null;
                this.PowerUpShuffleReceivedAmount = goods.powerUpShuffle.count > 0 ? goods.powerUpShuffle.count : (int?)null;
                this.PowerUpTimeReceivedAmount = goods.powerUpTime.count > 0 ? goods.powerUpTime.count : (int?)null;
            }
        }

        //NUMERIC DATA
        public int? GoldReceivedAmount
        {
            // The setter replaces the entry under the key. Assigning null still stores an entry
            // that wraps null rather than removing the key.
            get { return this.GetValueOrDefault<int?>("goldReceivedAmount"); }
            set { DataDict["goldReceivedAmount"] = new AnalyticsDataEntry<int?>(value); }
        }

        public int? BoostBombsReceivedAmount
        {
            get { return this.GetValueOrDefault<int?>("boostBombsReceivedAmount"); }
            set { DataDict["boostBombsReceivedAmount"] = new AnalyticsDataEntry<int?>(value); }
        }

        public int? BoostHighlightReceivedAmount
        {
            get { return this.GetValueOrDefault<int?>("boostHighlightReceivedAmount"); }
            set { DataDict["boostHighlightReceivedAmount"] = new AnalyticsDataEntry<int?>(value); }
        }

        public int? BoostScoreReceivedAmount
        {
            get { return this.GetValueOrDefault<int?>("boostScoreReceivedAmount"); }
            set { DataDict["boostScoreReceivedAmount"] = new AnalyticsDataEntry<int?>(value); }
        }

        public int? PowerUpBombReceivedAmount
        {
            get { return this.GetValueOrDefault<int?>("powerUpBombReceivedAmount"); }
            set { DataDict["powerUpBombReceivedAmount"] = new AnalyticsDataEntry<int?>(value); }
        }

        public int? PowerUpHintReceivedAmount
        {
            get { return this.GetValueOrDefault<int?>("powerUpHintReceivedAmount"); }
            set { DataDict["powerUpHintReceivedAmount"] = new AnalyticsDataEntry<int?>(value); }
        }

        public int? PowerUpShuffleReceivedAmount
        {
            get { return this.GetValueOrDefault<int?>("powerUpShuffleReceivedAmount"); }
            set { DataDict["powerUpShuffleReceivedAmount"] = new AnalyticsDataEntry<int?>(value); }
        }

        public int? PowerUpTimeReceivedAmount
        {
            get { return this.GetValueOrDefault<int?>("powerUpTimeReceivedAmount"); }
            set { DataDict["powerUpTimeReceivedAmount"] = new AnalyticsDataEntry<int?>(value); }
        }


        //STRING DATA
        public string Reason
        {
            // GiftEffect passes the tracking type's name here.
            get { return this.GetValueOrDefault<string>("reason"); }
            set { DataDict["reason"] = new AnalyticsDataEntry<string>(value); }
        }

        public string ProductId
        {
            get { return this.GetValueOrDefault<string>("productId"); }
            set { DataDict["productId"] = new AnalyticsDataEntry<string>(value); }
        }



        /// <summary>
        /// Only the eight amounts count. A payload that has just a reason and a product id reports
        /// false.
        /// </summary>
        public bool HasAnySendableData
        {
            get
            {
                return this.GoldReceivedAmount.HasValue ||
                    this.BoostBombsReceivedAmount.HasValue || this.BoostHighlightReceivedAmount.HasValue || this.BoostScoreReceivedAmount.HasValue ||
                    this.PowerUpBombReceivedAmount.HasValue || this.PowerUpHintReceivedAmount.HasValue || this.PowerUpShuffleReceivedAmount.HasValue || this.PowerUpTimeReceivedAmount.HasValue;
            }
        }

    }

}
