/*
 * Event arguments that carry asset bundle analytics data and expose it through the base EventData
 * property.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	public class AssetBundleEventArgs : AnalyticsEventArgs
	{
		public AssetBundleEventArgs()
		{
		}

		public AnalyticsAssetBundleData AssetBundleData { get; set; }

		public override AnalyticsData EventData
		{
			get { return this.AssetBundleData; }
		}
	}
}
