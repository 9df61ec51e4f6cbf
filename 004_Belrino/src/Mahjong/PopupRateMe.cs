/*
 * Two-step rating prompt driven by the state field. It opens in rate mode; Yay there opens the
 * store rating link, and Nay switches to nag mode. Nag mode reuses the same two buttons, so Yay
 * offers a support mail and Nay just closes. Every outcome in nag mode, and Yay in rate mode,
 * closes the popup.
 */
using System;
using UnityEngine;
using Belrino.Extension;
using I2.Loc;
using TMPro;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class PopupRateMe : PopupBase
    {
        /// <summary>
        /// RateMe is the first question; NagMe follows a negative answer to it.
        /// </summary>
        enum RateState
        {
            RateMe,
            NagMe
        }

        static readonly string LocTextFirstRate = "pu_rateMe_likeUs";
        static readonly string LocTextUpdateRate = "pu_rateMe_likeUpdate";
        /// <summary>
        /// OnNag appends a URL-escaped body to this mail link.
        /// </summary>
        static readonly string supportUrl = "mailto:support@puzzlestudio.example?subject=Suggestion&body=";

        [SerializeField]
        TMP_Text rateText;

        [SerializeField]
        TMP_Text plainText;

        [SerializeField]
        TMP_Text yayText;

        [SerializeField]
        TMP_Text nayText;

        [SerializeField]
        GameObject rateContainer;

        RateState state;

        void Awake()
        {
            Assert.IsTrue(rateText != null, "rateText != null");
            Assert.IsTrue(plainText != null, "plainText != null");
            Assert.IsTrue(yayText != null, "yayText != null");
            Assert.IsTrue(nayText != null, "nayText != null");
            Assert.IsTrue(rateContainer != null, "rateContainer != null");
        }

        void SwitchToRateMode()
        {
            state = RateState.RateMe;

            plainText.enabled = false;
            rateContainer.SetActive(true);

            // Any stored value other than bool.FalseString ("False") counts as rated before and
            // selects the update wording.
            var ratedBefore = AutoPopupLogic.GetPopupConfirmation(type.ToString()) != bool.FalseString;

            var textLocaId = ratedBefore ? LocTextUpdateRate : LocTextFirstRate;

            rateText.text = ScriptLocalization.Get(textLocaId);
            yayText.text = ScriptLocalization.Get("pu_rateMe_good");
            nayText.text = ScriptLocalization.Get("pu_rateMe_bad");
        }

        void SwitchToNagMode()
        {
            state = RateState.NagMe;

            plainText.enabled = true;
            // In nag mode the plain question text replaces the rating container.
            rateContainer.SetActive(false);

            plainText.text = ScriptLocalization.Get("pu_rateMe_nagUs");
            yayText.text = ScriptLocalization.Get("button_yes");
            nayText.text = ScriptLocalization.Get("button_no");
        }

        public void Yay()
        {
            switch (state)
            {
                case RateState.RateMe:
                    OpenRateUrl();
                    break;
                case RateState.NagMe:
                    OnNag();
                    break;
            }
        }

        public void Nay()
        {
            switch (state)
            {
                case RateState.RateMe:
                    SwitchToNagMode();
                    break;
                case RateState.NagMe:
                    OnRateLater();
                    break;
            }
        }

        /// <summary>
        /// Every opening starts in rate mode, discarding a nag state left over from an earlier
        /// showing.
        /// </summary>
        void OnEnable()
        {
            SwitchToRateMode();
        }

        void OpenRateUrl()
        {
            Analytics.FireAppRated(AnalyticsDataDispatching.AnalyticsFireMode.Instant);

            ConfirmAutoPopup();

            URLHelper.OpenURL(GameConfig.GameParameters.RateMeLink);
            ClosePU(false);
        }

        void OnRateLater()
        {
            ClosePU(false);
        }

        void OnNag()
        {
            // The body holds app version, cached identity id and device model, then a blank line
            // and the localized request text.
            var mailBody = string.Format("Version: {0}, Player Id: {1}, Device Model: {2} \n\n{3}", Application.version, DataFramework.Instance.AwsCredentials.Credentials.GetCachedIdentityId(), SystemInfo.deviceModel, ScriptLocalization.Get("pu_rateMe_nagUsBody"));
            // EscapeURL writes spaces as '+', which a mailto body does not decode, so they become
            // %20. A literal '+' in the text is already escaped as %2B and is not affected.
            var mailBodyEscaped = WWW.EscapeURL(mailBody).Replace("+", "%20");

            URLHelper.OpenURL(supportUrl + mailBodyEscaped);
            ClosePU(false);
        }
    }
}
