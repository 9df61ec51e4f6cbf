using System;
using System.Reflection;
using Belrino.Mahjong;
using Belrino.Tests.Data;
using UnityEngine;
using UnityEngine.StandIn;

namespace Belrino.Tests.Social
{
    /// <summary>
    /// Starts the DataFramework hub with the popups the social, shop and ad jobs open, and every
    /// outside stand-in at its start state (logged out, unpaid, ads filled).
    /// </summary>
    internal static class SocialSetup
    {
        internal static DataFramework Start(Action<string> beforeStart = null)
        {
            var framework = DataFrameworkSetup.Start(beforeStart: persistent =>
            {
                // The ads configuration the server delivered earlier: one ad unit per placement.
                PlayerPrefs.SetString("AdsConfiguration", "{\"admob\":{\"interstitial\":\"interstitial\",\"rewardedVideo\":\"rewarded\"},\"freeHeartAllowed\":true,\"freeGoldAllowed\":true}");
                Engine.RegisterPrefab("PopupManager", () => Engine.BuildRoot(typeof(PopupManager)));
                Engine.RegisterPrefab("AudioController", () => Engine.BuildRoot(typeof(AudioController)));
                Popup(PopupType.Message, typeof(PopupMessage));
                Popup(PopupType.GiftEffect, typeof(GiftEffect));
                Popup(PopupType.SaleResult, typeof(PopupSaleResult));
                Popup(PopupType.MoreAds, typeof(PopupMoreAds));
                Popup(PopupType.TournamentStart, typeof(PopupTournamentStart));
                Popup(PopupType.TournamentEnd, typeof(PopupTournamentEnd));
                if (beforeStart != null)
                {
                    beforeStart(persistent);
                }
            });
            return framework;
        }

        /// <summary>
        /// Runs frames until the condition holds (at most ten seconds of game time).
        /// </summary>
        internal static bool StepUntil(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Engine.Step(0.05f);
            }

            return condition();
        }

        private static void Popup(PopupType type, Type root)
        {
            Engine.RegisterPrefab("Popups/" + type, () => Engine.BuildRoot(root));
        }
    }
}
