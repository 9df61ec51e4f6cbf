using UnityEngine;
using UnityEngine.EventSystems;

namespace Belrino.Mahjong
{
    /// <summary>
    /// A pressable element that plays its sound when clicked.
    /// </summary>
    public class SoundButton : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Sound which will be played when the button is clicked.
        /// </summary>
        [SerializeField]
        private SoundEffectType clickSound = SoundEffectType.UIButton;

        public void OnPointerClick(PointerEventData eventData)
        {
            AudioController.Instance.PlayButtonSound(clickSound);
        }
    }
}
