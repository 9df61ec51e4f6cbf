using System;
using System.Collections.Generic;
using CommandLibrary;
using UnityEngine;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Shows the popups AutoPopupLogic picks for a start condition, one after another, each once the
    /// one before it has closed and nothing blocks the UI.
    /// </summary>
    public class AutoPopupManager
    {
        private readonly PopupManager popupManager;
        private readonly Queue<AutoPopupLogic.PopupWrapper> pending = new Queue<AutoPopupLogic.PopupWrapper>();
        private bool running;

        private static AutoPopupLogic AutoPopupLogic
        {
            get { return DataFramework.Instance.AutoPopupLogic; }
        }

        private static UserSettings Settings
        {
            get { return DataFramework.Instance.UserData.Settings; }
        }

        public AutoPopupManager(PopupManager popupManager)
        {
            this.popupManager = popupManager;
        }

        /// <summary>
        /// Queues the auto popups for the condition and starts showing them when the UI is free.
        /// </summary>
        public void ShowAutoPopups(AutoPopupStartCondition condition)
        {
            var popups = AutoPopupLogic.GetAutoPopups(new GameStateParameters { autoPuCondition = condition });
            foreach (var popup in popups)
            {
                pending.Enqueue(popup);
            }

            if (!running && pending.Count > 0)
            {
                running = true;
                popupManager.EnqueueUiBlockingCommands(ShowPending());
            }
        }

        /// <summary>
        /// Drops the auto popups not shown yet; the one open stays.
        /// </summary>
        public void Clear()
        {
            pending.Clear();
        }

        private IEnumerator<CommandDelegate> ShowPending()
        {
            while (pending.Count > 0)
            {
                var wrapper = pending.Dequeue();
                PopupType type;
                if (!Enum.TryParse(wrapper.name, out type))
                {
                    Debug.LogWarning("No popup type for auto popup " + wrapper.name);
                    continue;
                }

                // Asked first, so a popup that cannot open now is skipped without an error popup.
                var data = DataFor(type, wrapper.data);
                var popup = data == null || popupManager.GetPopup(type).CheckOpenConditions(data) != ErrorType.None
                    ? null
                    : popupManager.ShowPU(type, OpenFlags.IsAutoPu, data);
                if (popup == null)
                {
                    continue;
                }

                AutoPopupLogic.IncreasePopupCooldown(wrapper.name);

                bool open = true;
                var onClose = popup.OnClose;
                popup.OnClose = () =>
                {
                    open = false;
                    if (onClose != null)
                    {
                        onClose();
                    }
                };

                while (open)
                {
                    yield return Commands.WaitForFrames(1);
                }
            }

            running = false;
        }

        /// <summary>
        /// The data each popup's UpdatePopup reads, the configuration's JSON as its Data; null when the
        /// comeback of the day was claimed already.
        /// </summary>
        private static PopupBase.PopupDataBase DataFor(PopupType type, string data)
        {
            switch (type)
            {
                case PopupType.ConnectNow:
                    return new PopupConnectNowData { Data = data };
                case PopupType.DailySpin:
                    return new DailySpinPUData { Data = data };
                case PopupType.Challenges:
                    return new PopupChallengeData { Data = data, openedInLevelMap = true };
                case PopupType.Comeback:
                    // A claim keeps the streak until the next day's end; a day missed lets it lapse.
                    int today = (int)(DateTime.UtcNow.Ticks / TimeSpan.TicksPerDay);
                    return Settings.CombebackStreakStartDay == today ? null : new ComebackPopupData
                    {
                        Data = data,
                        finishedAction = () => { },
                        claimAction = () =>
                        {
                            Settings.CombebackStreakStartDay = today;
                            Settings.ComebackStreakSecondsRemaining = (float)(DateTime.UtcNow.Date.AddDays(2) - DateTime.UtcNow).TotalSeconds;
                        }
                    };
                default:
                    return new PopupBase.PopupDataBase { Data = data };
            }
        }
    }
}
