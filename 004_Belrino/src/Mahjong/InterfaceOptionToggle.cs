using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{

    /// <summary>
    /// Trigger for toggle button actions in the game interface.
    /// </summary>
    public class InterfaceOptionToggle : InterfaceOptionButton
    {
        #region members

        /// <summary>
        /// Shows, that this toggle value if off.
        /// </summary>
        [SerializeField]
        private Image offIcon;

        /// <summary>
        /// Shows, that this toggle value if on.
        /// </summary>
        [SerializeField]
        private Image onIcon;

        /// <summary>
        /// This holds only the displayed state. UpdateState reads the actual value from the audio
        /// controller.
        /// </summary>
        private bool isToggleOn = false;
        #endregion
        #region properties

        /// <summary>
        /// Gets the AudioController from the singleton.
        /// </summary>
        private static AudioController AudioController
        {
            get
            {
                return AudioController.Instance;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this InterfaceOptionToggle is on.
        /// </summary>
        public bool IsToggleOn
        {
            get
            {
                return this.isToggleOn;
            }

            set
            {
                this.isToggleOn = value;
                this.onIcon.enabled = this.isToggleOn;
                this.offIcon.enabled = !this.isToggleOn;
            }
        }
        #endregion

        /// <summary>
        /// Updates the toggle state.
        /// </summary>
        private void UpdateState()
        {
            // Only the music and sound types mirror audio state. For other types, the icons stay
            // as last set.
            switch (this.type)
            {
                case InterfaceOptionButton.OptionType.Music:
                    this.IsToggleOn = AudioController.MusicEnabled;
                    break;
                case InterfaceOptionButton.OptionType.Sound:
                    this.IsToggleOn = AudioController.SoundEnabled;
                    break;
            }
        }


        #region methods

        /// <summary>
        /// Called, when the button is being pressed.
        /// </summary>
        public override void OnPressed()
        {
            base.OnPressed();
            // The state is re-read after the base toggle so that the icons match the new audio
            // setting.
            this.UpdateState();
        }
        #endregion

        #region MonoBehavior

        /// <summary>
        /// OnEnable gets called everytime this component is getting activated.
        /// </summary>
        private void OnEnable()
        {
            this.UpdateState();
        }

        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected override void Awake()
        {
            // The icons are checked before the base Awake runs. The base Awake only resolves the
            // game controller.
            Assert.IsTrue(this.onIcon != null, "onIcon != null");
            Assert.IsTrue(this.offIcon != null, "offIcon != null");

            base.Awake();
        }
        #endregion
    }
}
