using Facebook.Unity;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Represents the side button for the facebook login on the map scene.
    /// </summary>
    public class InterfaceFbMapButton : InterfaceSideButton
    {
        #region members

        /// <summary>
        /// Container that gets visible / invisible depending on the login state.
        /// </summary>
        [SerializeField]
        private GameObject container;

        #endregion

        #region properties

        /// <summary>
        /// Gets the FBHandler from the dataframework.
        /// </summary>
        private static FBHandler FbHandler
        {
            get
            {
                return DataFramework.Instance.FBHandler;
            }
        }

        #endregion

        #region MonoBehavior

        /// <summary>
        /// Called, when this instance is created by unity.
        /// </summary>
        private void Awake()
        {
            Assert.IsTrue(this.container != null, "container != null");

            // The container is visible only while logged out. Its initial state comes from the
            // SDK, and later changes come from the handler event.
            this.container.SetActive(!FB.IsLoggedIn);

            // This subscription is removed again when this instance is destroyed.
            FbHandler.LoggedInChanged += this.OnLoginChanged;
        }

        /// <summary>
        /// Called, when this instance is destroyed by unity.
        /// </summary>
        private void OnDestroy()
        {
            if (!DataFramework.IsNull)
            {
                FbHandler.LoggedInChanged -= this.OnLoginChanged;
            }
        }
        #endregion

        /// <summary>
        /// Called, when the login state of the FBHandler is changed.
        /// </summary>
        private void OnLoginChanged(bool value, bool onInit)
        {
            this.container.SetActive(!value);
        }

        /// <summary>
        /// Called, when this button is being pressed.
        /// </summary>
        public void OnClick()
        {
            // The button is shown only while logged out, so a click while logged in breaks this
            // expectation.
            Assert.IsFalse(FB.IsLoggedIn, "FB.IsLoggedIn");
            FbHandler.Login();
        }
    }
}
