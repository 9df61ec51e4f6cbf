/*
 * Typed continue and first-time-user-experience data stored in DataDict under fixed keys. For the
 * AWS dispatcher these keys become the metric and attribute names, so renaming a key renames what
 * is reported.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
  public class AnalyticsContinueData : AnalyticsData
  {
    public AnalyticsContinueData()
    {
    }

    /// <summary>
    /// The getter returns the default for an absent key; the setter always writes, replacing any
    /// earlier entry under the same key.
    /// </summary>
    public int? TilesLeft { get { return GetValueOrDefault<int?>("tilesLeft"); } set { DataDict["tilesLeft"] = new AnalyticsDataEntry<int?>(value); } }

    public string ContinueType { get { return GetValueOrDefault<string>("continueType"); } set { DataDict["continueType"] = new AnalyticsDataEntry<string>(value); } }
    public int? ContinuesUsed { get { return GetValueOrDefault<int?>("continuesUsed"); } set { DataDict["continuesUsed"] = new AnalyticsDataEntry<int?>(value); } }
    public int? PowerUpAmount { get { return GetValueOrDefault<int?>("powerUpAmount"); } set { DataDict["powerUpAmount"] = new AnalyticsDataEntry<int?>(value); } }
    public int? Costs { get { return GetValueOrDefault<int?>("costs"); } set { DataDict["costs"] = new AnalyticsDataEntry<int?>(value); } }
    /// <summary>
    /// The key is spelled "fTUEMode" with a lowercase f. Any filter or report that looks up this
    /// name must use that exact spelling.
    /// </summary>
    public bool? FTUEMode { get { return GetValueOrDefault<bool?>("fTUEMode"); } set { DataDict["fTUEMode"] = new AnalyticsDataEntry<bool?>(value); } } 
  }

  public class AnalyticsFTUEStepData : AnalyticsData
  {
    public AnalyticsFTUEStepData()
    {
    }

    public string FtueName { get { return GetValueOrDefault<string>("ftueName"); } set { DataDict["ftueName"] = new AnalyticsDataEntry<string>(value); } }
    /// <summary>
    /// Unsigned, so step numbers cannot be negative.
    /// </summary>
    public uint? Step { get { return GetValueOrDefault<uint?>("step"); } set { DataDict["step"] = new AnalyticsDataEntry<uint?>(value); } }
    public string StepDetails { get { return GetValueOrDefault<string>("stepDetails"); } set { DataDict["stepDetails"] = new AnalyticsDataEntry<string>(value); } } 
  }
}
