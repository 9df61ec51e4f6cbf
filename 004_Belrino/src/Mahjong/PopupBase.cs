/*
 * Provides the shared base for popups, which a popup manager prepares, shows, sorts and hides.
 * `PreparePopup` stores the type and open flags and picks default data when none is given, then
 * hands it to the subclass through `UpdatePopup`. It must run before `Show`, because `Show`
 * reports the auto-popup flag to analytics. `Hide` and `OnDisable` reset the auto-popup state and
 * fire the one-shot `OnClose` callback. Helper methods handle sorting order, button interactivity,
 * auto-popup confirmation and routing the back button to a close button.
 */
namespace Belrino.Mahjong
{
    using System;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.Assertions;
    using UnityEngine.Rendering;
    using UnityEngine.UI;

    public abstract class PopupBase : MonoBehaviour
    {
        [SerializeField] protected Canvas canvas;
        [SerializeField] protected SortingGroup sorting;
        [SerializeField] protected SpriteGroup spriteGroup;

        /// <summary>
        /// Base payload for opening a popup: a string value and an optional close callback.
        /// </summary>
        public class PopupDataBase
        {
            public string Data { get; set; }
            public Action onClose { get; set; }
        }

        protected PopupType type;
        protected bool interactable;

        protected static Belrino.Mahjong.AnalyticsDataDispatching.AnalyticsDataDispatcher Analytics { get { return DataFramework.Instance.AnalyticsDataDispatcher; } }

        protected static GameConfigBehaviour GameConfig { get { return DataFramework.Instance.GameConfig; } }
        protected static UserDataBehaviour UserData { get { return DataFramework.Instance.UserData; } }
        protected static AutoPopupLogic AutoPopupLogic { get { return DataFramework.Instance.AutoPopupLogic; } }

        protected static PopupManager PopupManager { get { return PopupManager.Instance; } }

        /// <summary>
        /// Default alpha of the background dimming; subclasses can override it.
        /// </summary>
        public virtual float BgAlpha { get { return .26f; } }
        public bool HidesPreviousPus { get; protected set; }
        public bool IsUnclearable { get; protected set; }

        public virtual bool HasBGEffect { get { return true; } }
        protected bool StartedAsAutoPu { get; private set; }

        public Action OnClose { get; set; }

        /// <summary>
        /// Used by `PreparePopup` when the caller provides no usable data; null by default.
        /// </summary>
        protected virtual PopupDataBase GetDefaultParameters()
        {
            return null;
        }

        public virtual void Show(Screens currentScreen)
        {
            gameObject.SetActive(true);
            // Tracking reads `StartedAsAutoPu`, so `PreparePopup` must have run before this.
            TriggerTrackingEvent(currentScreen);
        }

        public virtual void Hide()
        {
            // Cleared so a later open without the `IsAutoPu` flag is not treated as automatic.
            StartedAsAutoPu = false;

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Checks open conditions for popup.
        /// </summary>
        /// <param name="data">received data</param>
        /// <returns>error type (can show: none)</returns>
        public virtual ErrorType CheckOpenConditions(PopupDataBase data)
        {
            return ErrorType.None;
        }

        public void OnCloseAnimationStarted()
        {
            if(spriteGroup != null)
            {
                spriteGroup.Disable();
            }

        }

        public void PreparePopup(PopupType type, PopupDataBase data, OpenFlags flags = OpenFlags.None)
        {
            this.type = type;

            StartedAsAutoPu = flags.HasFlag(OpenFlags.IsAutoPu);
            IsUnclearable = flags.HasFlag(OpenFlags.IsUnclearable);

            // Derived data types are kept even if `Data` is empty; only a bare `PopupDataBase`
            // with empty `Data` counts as missing.
            if (data == null || ( data.GetType() == typeof(PopupBase.PopupDataBase) && string.IsNullOrEmpty(data.Data)))
            {
                data = GetDefaultParameters();
            }

            UpdatePopup(data);
        }

        public void SetSorting(int order)
        {
            Assert.IsTrue(this.canvas != null, "canvas != null");
            // The canvas sits one step below the sorting group, for example order 10 gives canvas
            // 9 and group 10.
            this.canvas.sortingOrder = order - 1;

            if (this.sorting != null)
            {
                this.sorting.sortingOrder = order;
            }                
        }

        protected virtual void UpdatePopup(PopupDataBase newData) { }

        private void TriggerTrackingEvent(Screens currentScreen)
        {
            var trackingData = new Belrino.Mahjong.AnalyticsDataDispatching.AnalyticsNavigationData();
            trackingData.IsAutoPu = StartedAsAutoPu;
            trackingData.PopupName = this.GetType().Name.ToString();
            trackingData.ScreenName = currentScreen.ToString();
            PopupBase.Analytics.FirePopupViewed(trackingData, AnalyticsDataDispatching.AnalyticsFireMode.GeneralCache);
        }

        public virtual void ClosePU(bool playSound = true)
        {
            PopupManager.ClosePU(playSound);
        }

        public virtual void SetButtonsInteractable(bool interactable)
        {
            this.interactable = interactable;

            // Includes inactive children, so buttons enabled later keep the same state.
            GetComponentsInChildren<Button>(true).ToList().ForEach(b => b.interactable = interactable);
        }

        protected void ConfirmAutoPopup()
        {
            if (StartedAsAutoPu)
            {
                // Records the confirmation under the popup type and current app version, and only
                // for popups opened as auto-popups.
                AutoPopupLogic.SetPopupConfirmation(type.ToString(), Application.version);
            }
        }

        protected virtual void OnDisable()
        {
            var callback = OnClose;
            // Cleared before invoking, so the callback runs once per close and a new handler
            // assigned inside it is kept.
            OnClose = null; // unsubscribe

            if (callback != null)
            {
                callback();
            }
        }

        public void TryBackButtonTrigger()
        {
            // Without the include-inactive flag this finds only active buttons, so hidden close
            // buttons are ignored.
            var buttons = GetComponentsInChildren<Button>();
            if (buttons.Any())
            {
                // Prefers a button named "CloseButton" and falls back to "CloseBG"; if neither
                // exists, nothing happens.
                var button = buttons.FirstOrDefault(b => b.gameObject.name == "CloseButton");
                if (button != null)
                {
                    button.GetComponent<Button>().onClick.Invoke();
                }
                else
                {
                    button = buttons.FirstOrDefault(b => b.gameObject.name == "CloseBG");
                    if (button != null)
                    {
                        button.GetComponent<Button>().onClick.Invoke();
                    }
                }
            }
        }
    }
}
