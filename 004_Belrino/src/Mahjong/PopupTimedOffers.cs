/*
 * Shows the current timed offer. CheckOpenConditions takes a product id from TimedOfferPuData or
 * from JSON in the data's Data string. It allows opening only when the product is configured,
 * offers are ready and not expired, the network is reachable and IAP is initialised. UpdatePopup
 * instantiates a SpecialOffer under the anchor, and OnDisable destroys it. The buy button forwards
 * to that offer, and EndOfferAction closes the popup.
 */
using System;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Carries the product id directly, so CheckOpenConditions skips the JSON parse.
    /// </summary>
    public class TimedOfferPuData : PopupBase.PopupDataBase
    {
        public string productId;
    }

    public class PopupTimedOffers : PopupBase
    {
        const string OffLocaId = "pu_offers_off";

        [SerializeField]
        Transform offerAnchor;

        [SerializeField]
        SpecialOffer offerPrefab;

        SpecialOffer currentOffer;

        OffersConfiguration.OfferWrapper offer;

        public override float BgAlpha
        {
            get
            {
                return 0.6f;
            }
        }

        /// <summary>
        /// Reads the "product" field; {"product":"gold_1"} yields "gold_1". Any parse error or
        /// missing key is logged and returns an empty string.
        /// </summary>
        static string GetProductIdFromJSON(string data)
        {
            string productId = string.Empty;
            try
            {
                LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(data);
                productId = jsonData["product"].ToString();
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogCode.OfferConfigNotValid, e.Message,
                    "Missing product in auto popup data.");
            }

            return productId;
        }

        public override ErrorType CheckOpenConditions(PopupDataBase data)
        {
            var typesOfData = data as TimedOfferPuData;
            var productId = typesOfData != null ? ((TimedOfferPuData)data).productId : GetProductIdFromJSON(data.Data);

            var productExists = GameConfig.GameConfiguration.GetProductById(productId) != null;
            if (!productExists)
            {
                Logger.Log(Logger.LogCode.OfferProductNotFound, "product not found in config", "id: " + productId);
            }

            var offersReady = GameConfig.OffersConfiguration.AreOffersReady;

            OffersConfiguration.OfferWrapper offer = GameConfig.OffersConfiguration.TimedOffer;
            // A null timed offer counts as not expired, leaving readiness to AreOffersReady.
            var offerExpired = offer != null && !offer.IsNotExpired();

            var open = offersReady && !offerExpired && productExists && Application.internetReachability != NetworkReachability.NotReachable && DataFramework.Instance.IAPHandler.IsInitialized;
            // Every failed condition is reported as OfferExpired, whichever one failed.
            return open ? ErrorType.None : ErrorType.OfferExpired;
        }

        protected override void UpdatePopup(PopupDataBase newData)
        {
            // The offer shown always comes from OffersConfiguration.TimedOffer; the product id
            // checked earlier is not used here.
            currentOffer = Instantiate(offerPrefab, offerAnchor);
            currentOffer.EndOfferAction = () => ClosePU(false);
            currentOffer.Init(GameConfig.OffersConfiguration.TimedOffer);
        }

        void OnEnable()
        {
            spriteGroup.UpdateList();
            PopupManager.UpdateLayers();
        }

        public void OnBuybuttonPressed()
        {
            currentOffer.BuyOffer();
        }

        protected override void OnDisable()
        {
            // Null when UpdatePopup never ran for this showing.
            if (currentOffer != null)
            {
                // Destroys the instantiated offer object under the anchor.
                Destroy(currentOffer.gameObject);
            }
            base.OnDisable();
        }

        void Awake()
        {
            Assert.IsTrue(offerPrefab != null, "offerPrefab != null");
            Assert.IsTrue(offerAnchor != null, "offerAnchor != null");
        }
    }
}
