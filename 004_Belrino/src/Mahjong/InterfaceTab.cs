/*
 * Handles one tab. Selecting swaps to the selected sprite, disables the button unless
 * deselectByClickAgain is set, and moves the tab near the end of its siblings so it draws over the
 * others. Deselecting reverses this and moves the tab to the front. Each enable resets the tab to
 * startSelected.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class InterfaceTab : MonoBehaviour
    {
        [SerializeField] private TMP_Text tabText;
        [SerializeField] private Button button;
        [SerializeField] private Image image;

        [SerializeField] private bool startSelected = false;
        [SerializeField] private Sprite buttonImageDeselected;
        [SerializeField] private Sprite buttonImageSelected;
        [SerializeField] private bool deselectByClickAgain;

        /// <summary>
        /// Set only by Select and Deselect.
        /// </summary>
        public bool IsSelected { get; private set; }

        public void Select()
        {
            image.sprite = buttonImageSelected;

            if (!deselectByClickAgain)
            {
                button.interactable = false;
            }

            // Second-to-last index: with four children the tab moves to index 2, leaving the last
            // child drawn above it.
            transform.SetSiblingIndex(transform.parent.childCount - 2);
            IsSelected = true;
        }

        public void Deselect()
        {
            image.sprite = buttonImageDeselected;

            if (!deselectByClickAgain)
            {
                button.interactable = true;
            }

            // First sibling is drawn first, so deselected tabs sit behind the selected one.
            transform.SetAsFirstSibling();
            IsSelected = false;
        }

        private void OnEnable()
        {
            if (startSelected)
            {
                Select();
            }
            else
            {
                Deselect();
            }
        }

        private void Awake()
        {
            Assert.IsTrue(tabText != null, "tabText != null");
            Assert.IsTrue(button != null, "button != null");
        }
    }
}
