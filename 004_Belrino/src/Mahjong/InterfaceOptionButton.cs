using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Trigger for button actions in the game interface.
    /// </summary>
    public class InterfaceOptionButton : MonoBehaviour
    {
        [SerializeField]
        protected OptionType type;

        [SerializeField]
        private GameController gameController;

        private bool active;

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

        private static PopupManager popupManager { get { return PopupManager.Instance; } }

        /// <summary>
        /// Gets or sets the game controller.
        /// </summary>
        protected GameController GameController
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Injects the game controller.
        /// </summary>
        public void Inject(GameController controller)
        {
            this.GameController = controller;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this
        /// InterfaceOptionButton should be shown.
        /// </summary>
        public bool Active
        {
            get
            {
                return this.active;
            }

            set
            {
                // The flag and the game object's active state are set together. Activating the
                // object directly leaves this flag stale.
                this.active = value;
                gameObject.SetActive(value);
            }
        }

        #region methods

        /// <summary>
        /// Called, when the button is being pressed.
        /// </summary>
        public virtual void OnPressed()
        {
            switch (this.type)
            {
                case OptionType.Facebook:
                    this.HandleFacebook();
                    break;

                case OptionType.Music:
                    this.HandleMusic();
                    break;

                case OptionType.Sound:
                    this.HandleSound();
                    break;

                case OptionType.Info:
                    this.HandleInfo();
                    break;

                case OptionType.Quit:
                    this.HandleQuit();
                    break;
                // SettingsClose does nothing here. Any value not listed throws.
                case OptionType.SettingsClose:
                    break;
                default:
                    throw new UnityException("Option type '" + this.type + "'not supported!");
            }
        }
        /// <summary>
        /// Denotes the different possible option types.
        /// </summary>
        public enum OptionType
        {
            /// <summary>
            /// Facebook.
            /// </summary>
            Facebook,

            /// <summary>
            /// Music Mute.
            /// </summary>
            Music,

            /// <summary>
            /// Sound Mute.
            /// </summary>
            Sound,

            /// <summary>
            /// Settings Viewer.
            /// </summary>
            Info,

            /// <summary>
            /// Back to LevelMap.
            /// </summary>
            Quit,

            SettingsClose
        }

        /// <summary>
        /// Handles the facebook button press.
        /// </summary>
        private void HandleFacebook()
        {
        }

        /// <summary>
        /// Toggles the Music.
        /// </summary>
        private void HandleMusic()
        {
            AudioController.MusicEnabled = !AudioController.MusicEnabled;
        }

        /// <summary>
        /// Toggles the Sound.
        /// </summary>
        private void HandleSound()
        {
            AudioController.SoundEnabled = !AudioController.SoundEnabled;
        }

        /// <summary>
        /// Handles the Info button press.
        /// </summary>
        private void HandleInfo()
        {
            popupManager.ShowPU(PopupType.Settings, OpenFlags.None);
        }

        /// <summary>
        /// Handles the quit button press.
        /// </summary>
        private void HandleQuit()
        {
            // A controller must have been injected or assigned before quitting. Without one, this
            // call fails.
            this.GameController.QuitLevel();
        }
        #endregion

        #region MonoBehavior

        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected virtual void Awake()
        {

            // A serialized controller overrides one injected before Awake. When none is
            // serialized, an injected controller is kept.
            if (this.gameController != null)
            {
                this.GameController = gameController;
            }
        }

        #endregion
    }
}
