// Stand-in for the AppsFlyer plugin (AppsFlyer, AFInAppEvents): no attribution service here; it records the events it is given.
using System;
using System.Collections.Generic;

/// <summary>The AppsFlyer in-app event names and parameter keys the game sends.</summary>
public static class AFInAppEvents
{
    public const string LEVEL = "af_level";
    public const string SCORE = "af_score";
    public const string LEVEL_ACHIEVED = "af_level_achieved";
    public const string CONTENT_ID = "af_content_id";
    public const string CURRENCY = "af_currency";
    public const string QUANTITY = "af_quantity";
    public const string INITIATED_CHECKOUT = "af_initiated_checkout";
    public const string RECEIPT_ID = "af_receipt_id";
    public const string REVENUE = "af_revenue";
    public const string PURCHASE = "af_purchase";
    public const string RATE = "af_rate";
    public const string INVITE = "af_invite";
    public const string LOGIN = "af_login";
}

public static class AppsFlyer
{
    static string appsFlyerId;

    /// <summary>Recorded: the events trackRichEvent was given, in order.</summary>
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> StandInEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static void setAppsFlyerKey(string key) { }

    public static void setIsDebug(bool isDebug) { }

    public static void setAppID(string appId) { }

    public static void init(string devKey, string callbackObjectName) { }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        StandInEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, eventValues));
    }

    /// <summary>This install's AppsFlyer id: made here once, as the SDK makes one per install.</summary>
    public static string getAppsFlyerId()
    {
        if (appsFlyerId == null) appsFlyerId = DateTime.UtcNow.Ticks + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        return appsFlyerId;
    }
}
