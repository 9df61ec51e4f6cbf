using UnityEngine;
using UnityEngine.Assertions;
using Belrino.Mahjong.AnalyticsDataDispatching;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Tracks the visible screen, reports each change to analytics and tells subscribers, except
    /// when the new screen is Loading.
    /// </summary>
    public class ScreenObserver : MonoBehaviour
    {
        [SerializeField]
        private AnalyticsDataDispatcher analytics;

        private Screens current = Screens.Title;
        public delegate void ScreenChangedEventHandler(object sender, ScreenChangedEventArgs e);
        public event ScreenChangedEventHandler CurrentScreenChanged;
        /// <summary>
        /// Holds -1 whenever the current screen is not the gameboard.
        /// </summary>
        public int CurrentPlayedAbsoluteLevelNumber { get; set; }

        public bool IsMenuScreen()
        {
            // Title is tested twice; menu screens are every screen other than Title, Loading and
            // GameBoard.
            return this.Current != Screens.Title &&
                this.Current != Screens.Loading && 
                this.Current != Screens.GameBoard &&
                this.Current != Screens.Title;
        }

        public Screens Current
        {
            get
            {
                return this.current;
            }
            set
            {
                // If the screen being entered is not the gameboard, make sure the current played level is reset to -1
                if (value != Screens.GameBoard)
                {
                    // This runs even when the screen does not change, so setting GameBoard again
                    // keeps the level and setting any other screen clears it.
                    this.CurrentPlayedAbsoluteLevelNumber = -1;
                }

                if (this.current != value)
                {
                    this.current = value;
                    // Analytics fires for every real change, Loading included, unlike the change
                    // event below.
                    this.FireAnalyticsEvent();

                    // Don't fire change event if switching to loading screen, since this should be a secondary screen over the new screen.
                    // Several subscribers of this event cache away the previous screen
                    if (this.CurrentScreenChanged != null && value != Screens.Loading)
                    {
                        this.CurrentScreenChanged(this, new ScreenChangedEventArgs
                        {
                            Screen = this.current,
                        });
                    }
                    // Commands are blocked while a non-menu screen is showing and unblocked on
                    // return to a menu.
                    PopupManager.Instance.AddCommandBlocker(!IsMenuScreen(), UiBlocker.Screen);
                }
            }
        }

        private void FireAnalyticsEvent()
        {
            var navigationData = new AnalyticsNavigationData();
            navigationData.ScreenName = this.current.ToString();

            this.analytics.FireScreenViewed(navigationData, AnalyticsFireMode.GeneralCache);
        }

        private void Awake()
        {
            // Starts at -1 because no level is being played before the first screen change.
            this.CurrentPlayedAbsoluteLevelNumber = -1;
            Assert.IsTrue(this.analytics != null, "analytics != null");
        }
    }
}
