/*
 * Typed analytics records that each keep their values in one shared string-keyed dictionary. Each
 * subclass property setter wraps its value in a generic entry under a fixed lower-case key, and
 * each getter reads it back through GetValueOrDefault. A key that was never set reads as the
 * type's default, so optional fields can be left out. Because the entries share a non-generic base
 * type, one dictionary holds strings, nullable ints and nullable bools side by side, and consumers
 * can walk DataDict without knowing the concrete record type.
 */
using System.Collections.Generic;
using UnityEngine.Assertions;

namespace Belrino.Mahjong.AnalyticsDataDispatching
{
    /// <summary>
    /// All properties are strings, so an unset field reads as null, the same as a field explicitly
    /// set to null.
    /// </summary>
    public class AppsFlyerConversionData : AnalyticsData
    {
        public AppsFlyerConversionData() : base()
        {
            /* do nothing. */
        }

        /// <summary>
        /// Assigning again to the same property replaces the stored entry rather than adding a
        /// second one, because the dictionary indexer overwrites.
        /// </summary>
        public string Af_status
        {
            get { return GetValueOrDefault<string>("af_status"); }
            set { DataDict["af_status"] = new AnalyticsDataEntry<string>(value); }
        }
        public string Af_message
        {
            get { return GetValueOrDefault<string>("af_message"); }
            set { DataDict["af_message"] = new AnalyticsDataEntry<string>(value); }
        }
        public string Media_source
        {
            get { return GetValueOrDefault<string>("media_source"); }
            set { DataDict["media_source"] = new AnalyticsDataEntry<string>(value); }
        }
        public string Campaign
        {
            get { return GetValueOrDefault<string>("campaign"); }
            set { DataDict["campaign"] = new AnalyticsDataEntry<string>(value); }
        }
        public string Clickid
        {
            get { return GetValueOrDefault<string>("clickid"); }
            set { DataDict["clickid"] = new AnalyticsDataEntry<string>(value); }
        }
        public string Af_siteid
        {
            get { return GetValueOrDefault<string>("af_siteid"); }
            set { DataDict["af_siteid"] = new AnalyticsDataEntry<string>(value); }
        }
        public string Af_sub1
        {
            get { return GetValueOrDefault<string>("af_sub1"); }
            set { DataDict["af_sub1"] = new AnalyticsDataEntry<string>(value); }
        }
        public string Af_sub2
        {
            get { return GetValueOrDefault<string>("af_sub2"); }
            set { DataDict["af_sub2"] = new AnalyticsDataEntry<string>(value); }
        }
        public string Af_sub3
        {
            get { return GetValueOrDefault<string>("af_sub3"); }
            set { DataDict["af_sub3"] = new AnalyticsDataEntry<string>(value); }
        }
        public string Af_sub4
        {
            get { return GetValueOrDefault<string>("af_sub4"); }
            set { DataDict["af_sub4"] = new AnalyticsDataEntry<string>(value); }
        }
        public string Af_sub5
        {
            get { return GetValueOrDefault<string>("af_sub5"); }
            set { DataDict["af_sub5"] = new AnalyticsDataEntry<string>(value); }
        }
        public string Click_time
        {
            get { return GetValueOrDefault<string>("click_time"); }
            set { DataDict["click_time"] = new AnalyticsDataEntry<string>(value); }
        }
        public string Install_time
        {
            get { return GetValueOrDefault<string>("install_time"); }
            set { DataDict["install_time"] = new AnalyticsDataEntry<string>(value); }
        }
        public string Agency
        {
            get { return GetValueOrDefault<string>("agency"); }
            set { DataDict["agency"] = new AnalyticsDataEntry<string>(value); }
        }
        public string Is_fb
        {
            get { return GetValueOrDefault<string>("is_fb"); }
            set { DataDict["is_fb"] = new AnalyticsDataEntry<string>(value); }
        }
        public string Adgroup
        {
            get { return GetValueOrDefault<string>("adgroup"); }
            set { DataDict["adgroup"] = new AnalyticsDataEntry<string>(value); }
        }
        public string Adgroup_id
        {
            get { return GetValueOrDefault<string>("adgroup_id"); }
            set { DataDict["adgroup_id"] = new AnalyticsDataEntry<string>(value); }
        }
        public string Campaign_id
        {
            get { return GetValueOrDefault<string>("campaign_id"); }
            set { DataDict["campaign_id"] = new AnalyticsDataEntry<string>(value); }
        }
        public string Adset
        {
            get { return GetValueOrDefault<string>("adset"); }
            set { DataDict["adset"] = new AnalyticsDataEntry<string>(value); }
        }
        public string Adset_id
        {
            get { return GetValueOrDefault<string>("adset_id"); }
            set { DataDict["adset_id"] = new AnalyticsDataEntry<string>(value); }
        }
        public string Ad_id
        {
            get { return GetValueOrDefault<string>("ad_id"); }
            set { DataDict["ad_id"] = new AnalyticsDataEntry<string>(value); }
        }
    }

    /// <summary>
    /// The two move counters use int? so that an unset counter reads as null and stays distinct
    /// from a real move number of 0.
    /// </summary>
    public class AnalyticsLogicQueueData : AnalyticsData
    {
        public AnalyticsLogicQueueData() : base()
        {
            /* do nothing. */
        }

        /// <summary>
        /// Example: on a fresh instance this reads null. After LogicMoveNumber = 0 it reads 0,
        /// because the key now exists and holds a boxed 0.
        /// </summary>
        public int? LogicMoveNumber
        {
            get { return GetValueOrDefault<int?>("logicMoveNumber"); }
            set { DataDict["logicMoveNumber"] = new AnalyticsDataEntry<int?>(value); }
        }

        public int? LogicQueueMoveNumber
        {
            get { return GetValueOrDefault<int?>("logicQueueMoveNumber"); }
            set { DataDict["logicQueueMoveNumber"] = new AnalyticsDataEntry<int?>(value); }
        }

        public string LogicTilePosition
        {
            get { return GetValueOrDefault<string>("logicTilePosition"); }
            set { DataDict["logicTilePosition"] = new AnalyticsDataEntry<string>(value); }
        }

        public string LogicAction
        {
            get { return GetValueOrDefault<string>("logicAction"); }
            set { DataDict["logicAction"] = new AnalyticsDataEntry<string>(value); }
        }
    }

    /// <summary>
    /// Power-up usage record with a type name and an optional flag.
    /// </summary>
    public class AnalyticsPowerUpData : AnalyticsData
    {
        public AnalyticsPowerUpData() : base()
        {
            /* do nothing. */
        }

        public string PowerUpType
        {
            get { return GetValueOrDefault<string>("powerUpType"); }
            set { DataDict["powerUpType"] = new AnalyticsDataEntry<string>(value); }
        }

        /// <summary>
        /// bool? keeps three states: an absent key gives null, and an explicit true or false is
        /// stored as a boxed bool.
        /// </summary>
        public bool? UsedAsContinue
        {
            get { return GetValueOrDefault<bool?>("usedAsContinue"); }
            set { DataDict["usedAsContinue"] = new AnalyticsDataEntry<bool?>(value); }
        }
    }

    /// <summary>
    /// The dictionary is created here, so subclass setters can write to it as soon as their base()
    /// call returns.
    /// </summary>
    public class AnalyticsData
    {
        public AnalyticsData()
        {
            DataDict = new Dictionary<string, AnalyticsDataEntry>();
        }

        /// <summary>
        /// The setter is protected, but the getter is public. Outside code can therefore add,
        /// replace or remove entries directly, bypassing the typed properties and their keys.
        /// </summary>
        public Dictionary<string, AnalyticsDataEntry> DataDict { get; protected set; }

        /// <summary>
        /// Only the key's presence is checked, not its value. A key set to null counts as present
        /// and returns a null cast to T.
        /// </summary>
        protected T GetValueOrDefault<T>(string key)
        {
            // we can expect a default return value for optional data that was not set.
            if (DataDict.ContainsKey(key))
            {
                // A boxed bool also passes the check for bool?, since boxing a non-null nullable
                // produces its underlying type. This check runs only where Unity assertions are
                // enabled.
                Assert.IsTrue(DataDict[key].RawValue == null || DataDict[key].RawValue is T, "DataDict[key].RawValue == null || DataDict[key].RawValue  is T");
                // The unboxing cast throws InvalidCastException if the stored entry holds a
                // different type than T, whether or not the assertion above ran.
                return (T)DataDict[key].RawValue;
            }
            else
                return default(T);
        }
    }

    /// <summary>
    /// This non-generic base lets entries of different T share one dictionary value type. Readers
    /// reach the value only as an object through RawValue.
    /// </summary>
    public abstract class AnalyticsDataEntry
    {
        public abstract object RawValue { get; }
    }

    /// <summary>
    /// Generic wrapper that carries the value together with its static type.
    /// </summary>
    public class AnalyticsDataEntry<T> : AnalyticsDataEntry
    {
        public AnalyticsDataEntry(T value)
        {
            Value = value;
        }

        /// <summary>
        /// Boxes Value on each read, so a later change to Value shows up in the next RawValue read.
        /// </summary>
        public override object RawValue
        {
            get { return Value; }
        }

        /// <summary>
        /// The public setter lets code that holds the entry change the stored value in place,
        /// without going through the record's property.
        /// </summary>
        public T Value { get; set; }
    }
}
