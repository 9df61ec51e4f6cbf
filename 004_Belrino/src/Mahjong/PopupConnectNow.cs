/*
 * Shows a connect prompt whose button runs the ConnectAction from its data, logging in to Facebook
 * first when needed. When the user is already logged in, the action runs without closing the
 * popup. After a successful login the popup closes before the action runs, and a failed login
 * shows the no-internet error. UpdatePopup also shows the gold count of the first configured
 * product whose id contains "facebookConnect".
 */
using I2.Loc;
using System;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Assertions;
namespace Belrino.Mahjong
{
    public class PopupConnectNow : PopupBase
    {
        [SerializeField]
        private GameObject freeAmountGO;

        [SerializeField]
        private TMPro.TMP_Text amountText;

        private PopupConnectNowData data;

        private static FBHandler FbHandler => DataFramework.Instance.FBHandler;

        public void OnConnect()
        {
            if (FB.IsLoggedIn)
            {
                this.data.ConnectAction?.Invoke();
            }
            else
            {
                FbHandler.Login(
                    () =>
                    {
                        this.ClosePU(playSound: false);
                        this.data.ConnectAction?.Invoke();
                    },
                    () =>
                    {
                        PopupManager.ShowErrorPU(ErrorType.NoInternetConnection);
                    });
            }
        }

        protected override void UpdatePopup(PopupDataBase newData)
        {
            Assert.IsTrue(newData is PopupConnectNowData, "data is PopupConnectNowData");
            this.data = (PopupConnectNowData)newData;

            // Show or hide product amount from server config
            GameConfiguration.Product amountProduct = DataFramework.Instance.GameConfig.Products.Find(p => p.id.Contains("facebookConnect"));
            // A missing product or a count of zero or less hides the amount.
            bool hasAmount = amountProduct != null && amountProduct.goods.gold.count > 0;
            freeAmountGO.SetActive(hasAmount);

            if (hasAmount)
            {
                amountText.text = amountProduct.goods.gold.count.ToString();
            }

        }

        private void Awake()
        {
            Assert.IsTrue(this.freeAmountGO != null, "freeAmountGO != null");
            Assert.IsTrue(this.amountText != null, "amountText != null");
        }
    }
}
