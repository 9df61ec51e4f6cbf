/*
 * Holds the user's input action, touch position and touched component path as string entries in
 * the inherited DataDict, one key per property.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
    public class AnalyticsUserInputData : AnalyticsData
    {
        public AnalyticsUserInputData()
        {
        }

        public string UserInputAction
        {
            get { return this.GetValueOrDefault<string>("userInputAction"); }
            set { this.DataDict["userInputAction"] = new AnalyticsDataEntry<string>(value); }
        }

        public string UserInputTouchPos
        {
            get { return this.GetValueOrDefault<string>("userInputTouchPos"); }
            // The touch position is stored as text, so it keeps whatever formatting the caller
            // used.
            set { this.DataDict["userInputTouchPos"] = new AnalyticsDataEntry<string>(value); }
        }

        /// <summary>
        /// Hierarchy path of the touched object.
        /// </summary>
        public string UserInputComponentPath
        {
            get { return this.GetValueOrDefault<string>("userInputComponentPath"); }
            set { this.DataDict["userInputComponentPath"] = new AnalyticsDataEntry<string>(value); }
        }
    }
}
