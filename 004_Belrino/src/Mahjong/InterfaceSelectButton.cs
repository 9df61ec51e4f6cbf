using Belrino.Mahjong;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Provides a button that can be toggled on and off.
    /// </summary>
    public class InterfaceSelectButton : MonoBehaviour
    {
        #region members

        /// <summary>
        /// Is the button selected on start.
        /// </summary>
        [SerializeField]
        private bool startSelected;

        /// <summary>
        /// Indicates, that this button can be set from an active to an inactive
        /// state be hitting it once more.
        /// </summary>
        [SerializeField]
        private bool deselectByClickAgain = false;

        /// <summary>
        /// Visual indication of the Selected Mode.
        /// </summary>
        [SerializeField]
        private GameObject selectedIcon;

        /// <summary>
        /// The actual button trigger.
        /// </summary>
        [SerializeField]
        private Button button;

        #endregion

        #region properties

        /// <summary>
        /// Gets a value indicating whether this instance is currently selected.
        /// </summary>
        public bool IsSelected
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the button should be
        /// selected on gameStart.
        /// </summary>
        public bool StartSelected
        {
            get
            {
                return this.startSelected;
            }

            set
            {
                this.startSelected = value;
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Sets the specific button into selected mode.
        /// </summary>
        public void Select()
        {
            // set to non interactable if it shouldn't be possible to untoggle it
            if (!this.deselectByClickAgain)
            {
                // Without deselect-by-click, the selected button stops being interactable, so
                // clicking it again cannot untoggle it.
                this.button.interactable = false;
            }

            this.IsSelected = true;
            this.selectedIcon.SetActive(true);
        }

        /// <summary>
        /// Sets the specific button into deselected mode.
        /// </summary>
        public void Deselect()
        {
            // if the button should be untoggled by default, the interactable state of the
            // button cannot be changed.
            this.button.interactable |= !this.deselectByClickAgain;

            this.IsSelected = false;
            this.selectedIcon.SetActive(false);
        }

        #endregion

        #region MonoBehavior

        /// <summary>
        /// OnEnable gets called everytime this component is getting activated.
        /// </summary>
        private void OnEnable()
        {
            // The start state is applied on every enable, so changes made while the object was
            // disabled are lost when it is shown again.
            if (this.StartSelected)
            {
                this.Select();
            }
            else
            {
                this.Deselect();
            }
        }

        /// <summary>
        /// Called, when the instance is created.
        /// </summary>
        private void Awake()
        {
            Assert.IsTrue(this.selectedIcon != null, "selectedIcon != null");
            Assert.IsTrue(this.button != null, "button != null");
        }
        #endregion

    }
}
