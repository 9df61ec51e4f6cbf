using System;
using LitJson;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Belrino.Mahjong
{
    /// <summary>
    /// The Android store this build sells through, read once from the purchasing module's
    /// "BillingMode" resource ({"androidStore": "GooglePlay"}). Without that resource the build
    /// targets Google Play; an unknown store name is logged and reads as NotSpecified.
    /// </summary>
    public static class AndroidStoreHelper
    {
        private const string BillingModeResource = "BillingMode";

        private static AndroidStore? androidStore;

        public static AndroidStore AndroidStore
        {
            get
            {
                if (androidStore == null)
                {
                    androidStore = ReadAndroidStore();
                }

                return androidStore.Value;
            }
        }

        private static AndroidStore ReadAndroidStore()
        {
            var billingMode = Resources.Load<TextAsset>(BillingModeResource);
            if (billingMode == null)
            {
                return AndroidStore.GooglePlay;
            }

            string storeName = string.Empty;
            try
            {
                storeName = JsonMapper.ToObject(billingMode.text)["androidStore"].ToString();
                return (AndroidStore)Enum.Parse(typeof(AndroidStore), storeName);
            }
            catch (Exception exception)
            {
                Logger.Log(Logger.LogCode.InvalidAndroidStore, "Unknown android store: " + storeName, exception.Message);
                return AndroidStore.NotSpecified;
            }
        }
    }
}
