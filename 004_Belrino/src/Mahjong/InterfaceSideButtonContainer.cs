using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class InterfaceSideButtonContainer : MonoBehaviour
    {
        //To use this script effectively you only need to place the side buttons in here.
        //It takes care of their positioning using the positioning the objects have in the editor.

        [SerializeField] private InterfaceSideButton[] sceneButtons;

        //These are buttons that are registered via code while the overlay canvas scene is still loaded.
        private List<InterfaceSideButton> allButtons = new List<InterfaceSideButton>();

        //Called via code when a side button has been loaded
        public void AddButton(InterfaceSideButton button)
        {
            //Register for state updates of the button
            button.ActivationStateChanged -= OnButtonChanged;
            // Unsubscribing first prevents a double subscription if the same button is added
            // twice. The list itself is not deduplicated, though.
            button.ActivationStateChanged += OnButtonChanged;

            //Set transform as a child
            button.transform.SetParent(this.transform, false);

            allButtons.Add(button);

            //Update button positions
            UpdateButtonPositions();
        }

        private void Awake()
        {
            //Gets all side buttons that are already in the overlay scene and registers for their state updates
            Array.ForEach(sceneButtons, button =>
            {
                // Scene buttons are subscribed without a matching removal, so Awake is expected to
                // run once.
                button.ActivationStateChanged += OnButtonChanged;
                allButtons.Add(button);
            });
        }

        private void Start()
        {
            UpdateButtonPositions();
        }

        private void UpdateButtonPositions()
        {
            float yOffset = 0f;

            List<InterfaceSideButton> nullEntries = new List<InterfaceSideButton>();

            foreach (var button in allButtons)
            {
                //This only happens if the side button scene is loaded before the scene that contains the button itself and not every scene in between has the same list
                //(e.g. because since it's loaded another scene has used the side button container and thus overwrote its active buttons).
                if(button == null)
                {
                    nullEntries.Add(button);
                    continue;
                }

                // Inactive buttons take no slot, so the buttons below them move up.
                if (button.gameObject.activeSelf == false)
                {
                    continue;
                }

                //Set position
                (button.transform as RectTransform).anchoredPosition = new Vector2((button.transform as RectTransform).anchoredPosition.x, yOffset);
                // Buttons stack downward in list order, and each one moves the next by its own
                // SlotHeight.
                yOffset -= button.SlotHeight;
            }

            //Remove all null entries. Do this outside the foreach loop so we won't get errors there due to the list being changed.
            nullEntries.ForEach(b => { allButtons.Remove(b); });
        }

        private void OnButtonChanged(object sender, EventArgs e)
        {
            //Update button positions when one of the button gets visible/hidden.
            UpdateButtonPositions();
        }
    }
}
