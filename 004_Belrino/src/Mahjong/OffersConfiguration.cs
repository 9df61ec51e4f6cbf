using System;
using System.Collections.Generic;
using System.Globalization;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Offers sent by the server: the current timed offer and extra auto popup groups. Offers are
    /// only valid for the fetch that delivered them: ClearTimedOffers drops them before each
    /// fetch and after a purchase, announcing the change to the offers' buttons, and OffersReady
    /// fires once the server's configurations are loaded.
    /// </summary>
    public class OffersConfiguration : BaseConfiguration<OffersConfiguration.OffersConfigurationWrapper>
    {
        public class OffersConfigurationWrapper
        {
            public OfferWrapper timedOffer;
            public List<AutoPopupLogic.GroupWrapper> autoPopupGroups = new List<AutoPopupLogic.GroupWrapper>();
        }

        public class OfferWrapper
        {
            public string productID = string.Empty;
            public string offerType = OfferType.Timed.ToString();
            /// <summary>
            /// UTC time in DataFramework.DateTimeFormat; empty means the offer never expires.
            /// </summary>
            public string expirationDate = string.Empty;
            public string timedButtonPrefabName = string.Empty;
            public bool timedButtonShowTimer;

            public OfferType OfferType
            {
                get { return (OfferType)Enum.Parse(typeof(OfferType), offerType); }
            }

            public DateTime ExpirationDate
            {
                get
                {
                    return string.IsNullOrEmpty(expirationDate) ? DateTime.MaxValue :
                        DateTime.ParseExact(expirationDate, DataFramework.DateTimeFormat, CultureInfo.InvariantCulture,
                            DateTimeStyles.AdjustToUniversal);
                }
            }

            public bool IsNotExpired()
            {
                return ExpirationDate > DateTime.UtcNow;
            }
        }

        public event EventHandler OffersReady;

        public bool AreOffersReady { get; private set; }

        public OfferWrapper TimedOffer
        {
            get { return configuration != null ? configuration.timedOffer : null; }
        }

        public List<AutoPopupLogic.GroupWrapper> AutoPopupGroups
        {
            get
            {
                return configuration != null && configuration.autoPopupGroups != null
                    ? configuration.autoPopupGroups
                    : new List<AutoPopupLogic.GroupWrapper>();
            }
        }

        public void ClearTimedOffers()
        {
            if (configuration != null)
            {
                configuration.timedOffer = null;
            }
            FireConfigurationChanged();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
            AutoPopupGroups.ForEach(g => g.InitGroup());
        }

        public override void OnServerConfigrationsLoaded(object sender, EventArgs e)
        {
            AreOffersReady = true;
            if (OffersReady != null)
            {
                OffersReady(this, EventArgs.Empty);
            }
        }
    }
}
