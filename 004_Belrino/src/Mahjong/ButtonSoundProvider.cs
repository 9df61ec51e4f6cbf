using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using Belrino.Mahjong;
using UnityEngine.EventSystems;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Play a specified sound when the button is Clicked.
    /// </summary>
    [RequireComponent(typeof(Selectable))]
    public class ButtonSoundProvider : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Sound which will be played when Btn is pressed.
        /// </summary>
        [SerializeField]
        private SoundEffectType btnSound = SoundEffectType.UIButton;

        /// <summary>
        /// The Selectable Type of this Sound Provider
        /// </summary>
        private Selectable selectable;

        #region Properties

        /// <summary>
        /// Returns the current AudioController
        /// </summary>
        public AudioController AudioController
        {
            get
            {
                return AudioController.Instance;
            }
        }

        #endregion


        #region MonoBehaviour

        /// <summary>
        /// Call is sent to all scripts before the first Update.
        /// </summary>
        private void Awake()
        {
            // RequireComponent guarantees that a Selectable exists. The click sound below does not
            // check whether it is interactable.
            this.selectable = GetComponent<Selectable>();
            Assert.IsTrue(this.selectable != null, "selectable != null");
        }

        #endregion

        #region IPointerClickHandler

        /// <summary>
        /// The sound plays on every pointer click, even when the Selectable is not interactable.
        /// </summary>
        public void OnPointerClick(PointerEventData data)
        {
            this.AudioController.PlayButtonSound(this.btnSound);
        }

        #endregion
    }
}
