using I2.Loc;
using Belrino.Mahjong;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Shows how many messages the received facebook requests.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class InterfaceMessageButton : MonoBehaviour
    {
        #region members

        /// <summary>
        /// The text that displays the amount of messages.
        /// </summary>
        [SerializeField]
        private TMP_Text messageAmount;

        /// <summary>
        /// Shows, that there are actual messages
        /// </summary>
        [SerializeField]
        private Image amountIcon;

        /// <summary>
        /// The last amount of messages shown.
        /// </summary>
        private int messageCount;

        #endregion

        #region properties

        /// <summary>
        /// Gets the gifting instance from the dataframe.
        /// </summary>
        private static FacebookGifting Gifting
        {
            get
            {
                return DataFramework.Instance.FBHandler.Gifting;
            }
        }

        /// <summary>
        /// Current screenchange.
        /// </summary>
        private static ScreenObserver ScreensObserver
        {
            get
            {
                return DataFramework.Instance.ScreenObserver;
            }
        }

        private static PopupManager popupManager { get { return PopupManager.Instance; } }

        #endregion

        #region properties

        /// <summary>
        /// Gets the current, shown messageCount.
        /// </summary>
        private int MessageCount
        {
            get
            {
                return this.messageCount;
            }

            set
            {
                // The count must never go negative. This applies to decrements from the popup as
                // well.
                Assert.IsTrue(value >= 0, "value >= 0");
                this.messageCount = value;
                // The badge icon is hidden at zero, but the number text is still updated.
                this.amountIcon.gameObject.SetActive(this.messageCount > 0);
                this.messageAmount.text = this.messageCount.ToString();
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Called, when the button is being pressed.
        /// </summary>
        public void OnMessageButtonTriggered()
        {
            Gifting.FetchAllRequest();
            // The popup calls back to decrement the badge as messages are handled. A later fetch
            // resets the badge to the true count.
            popupManager.ShowPU(PopupType.Messages, OpenFlags.ClearStack,
                new FacebookGiftingBehaviourData
                {
                    decrementBubbleAction = () => DecrementMessageCount()
                });
        }
        #endregion

        #region MonoBehavior

        private void Start()
        {
            Gifting.FetchAllRequest();
        }

        /// <summary>
        /// Called by Unity when creating an instance.
        /// </summary>
        private void Awake()
        {
            Assert.IsTrue(this.messageAmount != null, "messageAmount != null");
            Assert.IsTrue(this.amountIcon != null, "amountIcon != null");

            // The gifting event is static, so it is unsubscribed in OnDestroy even when the
            // framework is already gone.
            ScreensObserver.CurrentScreenChanged += this.OnScreenChanged;
            DataFramework.Instance.FBHandler.LoggedInChanged += this.OnLoginChanged;
            FacebookGifting.OnRequestsReceivedEvent += SetMessageCount;
        }

        /// <summary>
        /// Called, when this instance is about to be destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (!DataFramework.IsNull)
            {
                ScreensObserver.CurrentScreenChanged -= this.OnScreenChanged;
                DataFramework.Instance.FBHandler.LoggedInChanged -= this.OnLoginChanged;
            }

            FacebookGifting.OnRequestsReceivedEvent -= SetMessageCount;
        }

        /// <summary>
        /// Called, when the login state has changed.
        /// </summary>
        private void OnLoginChanged(bool loggedIn, bool onInit)
        {
            Gifting.FetchAllRequest();
        }

        /// <summary>
        /// Called, when the screen has changed.
        /// </summary>
        private void OnScreenChanged(object sender, ScreenChangedEventArgs e)
        {
            // Requests are fetched again only when returning to a map screen.
            if (e.Screen == Screens.LevelMap || e.Screen == Screens.WorldMap)
            {
                Gifting.FetchAllRequest();
            }
        }

        #endregion

        /// <summary>
        /// Sets the message count.
        /// </summary>
        private void SetMessageCount(Dictionary<string, string> sendRequests,
            Dictionary<string, string> askForRequests,
            Dictionary<string, UnclaimedRequest> unclaimedRequests)
        {
            // Each of the three dictionaries adds to the badge. For example, 2 sent, 1 ask-for and
            // 3 unclaimed requests show 6.
            MessageCount = sendRequests.Count + askForRequests.Count + unclaimedRequests.Count;
        }

        /// <summary>
        /// Decrements the message count.
        /// </summary>
        private void DecrementMessageCount()
        {
            MessageCount--;
        }
    }
}
