using System;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    /// <summary>
    /// An  entry for the vertical button slot.
    /// </summary>
    public class InterfaceSideButton : MonoBehaviour
    {
        #region events

        /// <summary>
        /// Event that is being fired, when the activation state changes.
        /// </summary>
        public EventHandler ActivationStateChanged;
        #endregion

        #region members

        /// <summary>
        /// Slot height of every element.
        /// </summary>
        [SerializeField]
        private float slotHeight;

        #endregion

        #region properties

        /// <summary>
        /// Gets the specified, constant slot height.
        /// </summary>
        public float SlotHeight
        {
            get
            {
                return this.slotHeight;
            }
        }

        #endregion

        /// <summary>
        /// Fires the activation state changed.
        /// </summary>
        private void FireActivationStateChanged()
        {
            if (ActivationStateChanged != null)
            {
                ActivationStateChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called, when this component is activated.
        /// </summary>
        protected virtual void OnEnable()
        {
            FireActivationStateChanged();
        }

        /// <summary>
        /// Called, when this component is deactivated.
        /// </summary>
        protected virtual void OnDisable()
        {
            FireActivationStateChanged();
        }

        /// <summary>
        /// Called, when this instance is about to be destroyed.
        /// </summary>
        protected virtual void OnDestroy()
        {
            // Clearing the event lets destroyed slots drop their subscribers.
            ActivationStateChanged = null;
        }
    }
}
