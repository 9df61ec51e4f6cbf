/*
 * Drives one settings row. Awake collects the Image components under the button and symbol
 * holders. UpdateInformation then shows only the button and symbol whose GameObject names match
 * the SettingsInfo, writes the localized text into every text field, and stores the table index
 * and callback. A press passes that index back, so UpdateInformation must run before any press.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class InterfaceSettingsItem : MonoBehaviour
    {
        [SerializeField] private GameObject buttonHolder;
        [SerializeField] private GameObject symbolHolder;
        [SerializeField] private TMP_Text[] texts;

        private System.Collections.Generic.List<Image> symbols;
        private System.Collections.Generic.List<Image> buttons;

        private Action<int> pressAction;
        private int index;

        private void Awake()
        {
            Assert.IsTrue(buttonHolder != null, "buttonHolder != null");
            Assert.IsTrue(symbolHolder != null, "symbolHolder != null");
            // GetComponentsInChildren skips inactive children by default, so only images active at
            // Awake can be matched later.
            symbols = symbolHolder.GetComponentsInChildren<Image>().ToList();
            buttons = buttonHolder.GetComponentsInChildren<Image>().ToList();
        }

        public void UpdateInformation(PopupSettings.SettingsInfo info, int index, Action<int> onPress)
        {
            // If no button name matches info.button, every button is hidden; symbols work the same
            // way.
            buttons.ForEach(button => { button.gameObject.SetActive(button.name == info.button); });
            symbols.ForEach(symbol => { symbol.enabled = symbol.name == info.symbol; });
            Array.ForEach(texts, t => t.text = I2.Loc.ScriptLocalization.Get(info.text));
            this.index = index;
            pressAction = onPress;
        }

        // Called via Inspector for button UI components.
        private void OnPressed()
        {
            pressAction(index);
        }
    }
}
