/*
 * Initializes the Soomla Traceback SDK at construction, using the Cognito id without its
 * "us-east-1:" prefix as user id, with debug mode in debug builds.
 */
using Soomla.Traceback;
using UnityEngine;

namespace Belrino.Mahjong.AnalyticsDataDispatching
{
  public class AnalyticsDataDispatcherSoomla
{
    private const string SoomlaAppKey = "YOUR_SOOMLA_APP_KEY";

    public AnalyticsDataDispatcherSoomla(string cognitoId)
    {
      var soomlaUserId = cognitoId.Replace("us-east-1:", string.Empty);
      SoomlaTraceback.Initialize(SoomlaAppKey, soomlaUserId, Debug.isDebugBuild);  
    }
  }
}
