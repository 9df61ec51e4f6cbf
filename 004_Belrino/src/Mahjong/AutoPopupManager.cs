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

                // The JSON data of the configuration reaches the popup as PopupDataBase.Data.
                var popup = popupManager.ShowPU(type, OpenFlags.IsAutoPu, new PopupBase.PopupDataBase { Data = wrapper.data });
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
    }
}
