/*
 * Keeps the store's special offer and its bottom-UI event button matched to the configured timed
 * offer. Start waits one frame, subscribes to configuration changes and screen changes, and clears
 * the offer. UpdateOffers reads the timed offer once offers are ready, or else clears the offer
 * and waits for OffersReady. UpdateOffer shows a different unexpired offer and reports it to
 * analytics, and clears missing or expired ones.
 */
using System.Collections;
using I2.Loc;
using Belrino.Mahjong.AnalyticsDataDispatching;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class SpecialOfferHandler : MonoBehaviour
    {
        #region --- Inspector Variables ---
        [SerializeField]
        private BottomUiEventContainer eventBubble;
        [SerializeField]
        private PageStore store;
        #endregion

        #region --- Variables ---
        /// <summary>
        /// The last wrapper passed to SetOffer. UpdateOffer compares against it to decide whether
        /// an offer is new.
        /// </summary>
        private OffersConfiguration.OfferWrapper currentOfferWrapper;
        #endregion

        #region --- Properties ---
        private static GameConfigBehaviour GameConfig { get { return DataFramework.Instance.GameConfig; } }
        private static ScreenObserver ScreenObserver { get { return DataFramework.Instance.ScreenObserver; } }
        private static PopupManager popupManager { get { return PopupManager.Instance; } }
        #endregion

        #region --- Functions ---
        /// <summary>
        /// Show selected offer in this page.
        /// </summary>
        /// <param name="offerWrapper">Wrapper.</param>
        public void SetOffer(OffersConfiguration.OfferWrapper offerWrapper)
        {
            currentOfferWrapper = offerWrapper;
            store.InitSpecialOffer(offerWrapper, this);
            if (offerWrapper == null)
            {
                // No offer set --> empty event
                eventBubble.SetUpEvent(BottomUiEventContainer.EventConfig.Empty());
            }
            else
            {
                eventBubble.SetUpEvent(new BottomUiEventContainer.EventConfig
                {
                    hasTime = offerWrapper.OfferType == OfferType.Timed,
                    hasBubble = true,
                    bubbleText = ScriptLocalization.Get("pu_offers_button"),
                    expiration = offerWrapper.ExpirationDate
                });
            }
        }
        #endregion

        #region --- Coroutines ---
        private IEnumerator Start()
        {
            Assert.IsTrue(store != null, "store!=null");

            // Subscribing happens only after one frame has passed, so events raised during the
            // first frame are not handled here.
            yield return null;
            GameConfig.ConfigLoader.ConfigurationValueChanged += OnConfigurationUpdated;
            ScreenObserver.CurrentScreenChanged += OnScreenChanged;

            SetOffer(null);
        }
        #endregion

        #region --- Event Handlers ---
        private void OnConfigurationUpdated(object sender, System.EventArgs e)
        {
            UpdateOffers();
        }
        #endregion

        #region --- Functions ---
        private void UpdateOffers()
        {
            if (GameConfig.OffersConfiguration.AreOffersReady)
            {
                // Check if timed offer is available
                OffersConfiguration.OfferWrapper timedOffer = GameConfig.OffersConfiguration.TimedOffer;
                UpdateOffer(timedOffer);
            }
            else
            {
                // Remove-then-add keeps a single subscription when UpdateOffers runs several times
                // before the offers are ready. In the meantime the offer is cleared.
                GameConfig.OffersConfiguration.OffersReady -= OnOffersReady;
                GameConfig.OffersConfiguration.OffersReady += OnOffersReady;

                UpdateOffer(null);
            }
        }

        private void OnOffersReady(object sender, System.EventArgs e)
        {
            UpdateOffers();
            // The handler removes itself after running, so each wait for readiness is handled
            // once.
            GameConfig.OffersConfiguration.OffersReady -= OnOffersReady;
        }
        #endregion

        #region --- Unity methods ---
        private void OnDestroy()
        {
            if (!DataFramework.IsNull)
            {
                GameConfig.OffersConfiguration.OffersReady -= OnOffersReady;
                ScreenObserver.CurrentScreenChanged -= OnScreenChanged;
                DataFramework.Instance.GameConfig.ConfigLoader.ConfigurationValueChanged -= OnConfigurationUpdated;
            }
        }
        #endregion

        #region --- Event Handlers ---
        private void OnScreenChanged(object sender, ScreenChangedEventArgs e)
        {
            // Offers are checked again only when the level map or world map becomes the current
            // screen.
            if (e.Screen == Screens.LevelMap || e.Screen == Screens.WorldMap)
            {
                UpdateOffers();
            }
        }
        #endregion

        #region --- Functions ---
        private void UpdateOffer(OffersConfiguration.OfferWrapper newOfferWrapper)
        {
            // offer was updated?
            if (currentOfferWrapper != newOfferWrapper)
            {
                if (newOfferWrapper != null && newOfferWrapper.IsNotExpired())
                {
                    SetOffer(newOfferWrapper);
                    DataFramework.Instance.AnalyticsDataDispatcher.FireOfferReceived(new AnalyticsOfferData() { ProductId = newOfferWrapper.productID }, AnalyticsFireMode.Instant);
                }
                else
                {
                    SetOffer(null);
                }
            }
            else
            {
                // Offer is not new, check time
                if (currentOfferWrapper != null && !currentOfferWrapper.IsNotExpired())
                {
                    SetOffer(null);
                }
            }
        }
        #endregion
    }
}
