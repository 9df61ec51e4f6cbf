
/*
 * Carries log analytics fields as string properties over DataDict: type, code, message, details,
 * position and ten numbered stack-trace slots. Each property is bound to one literal key, and its
 * setter stores a new AnalyticsDataEntry<string>. The class holds only the slots: it does not
 * split a trace into them or check their count. Filling them is left to the caller, which can use
 * MaxStackTraceFields as the limit.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	public class AnalyticsLogData : AnalyticsData
	{
	    /// <summary>
	    /// Equals the number of LogStackTrace properties below, which run from LogStackTrace1 to
	    /// LogStackTrace10. Adding or removing a slot without changing this value would put the two
	    /// out of step.
	    /// </summary>
	    public static readonly int MaxStackTraceFields = 10;

	    #region Public Properties
        public string LogType 
        { 
            get {return GetValueOrDefault<string>("logType");}
            set{ DataDict["logType"] = new AnalyticsDataEntry<string>(value);}
        }

        public string LogCode 
        { 
            get {return GetValueOrDefault<string>("logCode");} 
            set{ DataDict["logCode"] = new AnalyticsDataEntry<string>(value);} 
        }

        /// <summary>
        /// Slot keys are numbered from 1 ("logStackTrace1"), not from 0. A caller mapping a
        /// zero-based frame index to a slot has to add 1.
        /// </summary>
        public string LogStackTrace1 
        { 
            get {return GetValueOrDefault<string>("logStackTrace1");} 
            set{ DataDict["logStackTrace1"] = new AnalyticsDataEntry<string>(value);} 
        }

        public string LogStackTrace2 
        { 
            get {return GetValueOrDefault<string>("logStackTrace2");}
            set{ DataDict["logStackTrace2"] = new AnalyticsDataEntry<string>(value);}
        }

        public string LogStackTrace3 
        { 
            get {return GetValueOrDefault<string>("logStackTrace3");} 
            set{ DataDict["logStackTrace3"] = new AnalyticsDataEntry<string>(value);} 
        }

        public string LogStackTrace4 
        { 
            get {return GetValueOrDefault<string>("logStackTrace4");}
            set{ DataDict["logStackTrace4"] = new AnalyticsDataEntry<string>(value);}
        }

        public string LogStackTrace5 
        { 
            get {return GetValueOrDefault<string>("logStackTrace5");} 
            set{ DataDict["logStackTrace5"] = new AnalyticsDataEntry<string>(value);}
        }

        public string LogStackTrace6 
        { 
            get {return GetValueOrDefault<string>("logStackTrace6");}
            set{ DataDict["logStackTrace6"] = new AnalyticsDataEntry<string>(value);}
        }

        public string LogStackTrace7 
        { 
            get {return GetValueOrDefault<string>("logStackTrace7");} 
            set{ DataDict["logStackTrace7"] = new AnalyticsDataEntry<string>(value);} 
        }

        public string LogStackTrace8 
        { 
            get {return GetValueOrDefault<string>("logStackTrace8");} 
            set{ DataDict["logStackTrace8"] = new AnalyticsDataEntry<string>(value);}
        }

        public string LogStackTrace9 
        { 
            get {return GetValueOrDefault<string>("logStackTrace9");} 
            set{ DataDict["logStackTrace9"] = new AnalyticsDataEntry<string>(value);}
        }

        /// <summary>
        /// This is the last slot. Nothing in this class stores trace text beyond the tenth field.
        /// </summary>
        public string LogStackTrace10 
        { 
            get {return GetValueOrDefault<string>("logStackTrace10");} 
            set{ DataDict["logStackTrace10"] = new AnalyticsDataEntry<string>(value);} 
        }

        /// <summary>
        /// LogMessage, LogDetails and LogPosition are independent keys. Setting one never clears or
        /// changes the stack-trace slots.
        /// </summary>
        public string LogMessage 
        { 
            get {return GetValueOrDefault<string>("logMessage");} 
            set{ DataDict["logMessage"] = new AnalyticsDataEntry<string>(value);}
        }

        public string LogDetails 
        { 
            get {return GetValueOrDefault<string>("logDetails");} 
            set{ DataDict["logDetails"] = new AnalyticsDataEntry<string>(value);} 
        }

        public string LogPosition 
        { 
            get {return GetValueOrDefault<string>("logPosition");} 
            set{ DataDict["logPosition"] = new AnalyticsDataEntry<string>(value);}
        }
        #endregion Public Properties
	}
}
