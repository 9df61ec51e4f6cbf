/*
 * Typed focus and network-status data. Each property reads or writes a DataDict entry under a
 * fixed key, and setting null still stores an entry.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
  public class AnalyticsFocusData : AnalyticsData
  {
    public AnalyticsFocusData()
    {
    }

    public bool? Focus { get { return GetValueOrDefault<bool?>("focus"); } set { DataDict["focus"] = new AnalyticsDataEntry<bool?>(value); } }
  }

  public class AnalyticsNetworkData : AnalyticsData
  {
    public AnalyticsNetworkData()
    {
    }

    public string NetworkStatus { get { return GetValueOrDefault<string>("networkStatus"); } set { DataDict["networkStatus"] = new AnalyticsDataEntry<string>(value); } }
  }
}
