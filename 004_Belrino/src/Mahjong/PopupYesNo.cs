/*
 * A two-option popup whose header, description and button labels come from localization keys in
 * YesNoData, with yes and no as the default labels. Each button runs the callback supplied with
 * the data. UpdatePopup stores the callbacks and disabling clears them.
 */
using System;
using TMPro;
using I2.Loc;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class PopupYesNo : PopupBase
    {
        private const string defaultOption1LocaId = "button_yes";
        private const string defaultOption2LocaId = "button_no";

        #region editor

        [SerializeField]
        private TextMeshProUGUI headerText;

        [SerializeField]
        private TextMeshProUGUI descriptionText;

        [SerializeField]
        private TextMeshProUGUI option1Text;

        [SerializeField]
        private TextMeshProUGUI option2Text;

        #endregion

        private Action onOption1;
        private Action onOption2;

        protected override void UpdatePopup(PopupDataBase newData)
        {
            Assert.IsTrue(newData is YesNoData, "data is YesNoData");
            YesNoData data = (YesNoData)newData;

            // A non-empty override text is shown as given, bypassing localization of locaIdText.
            descriptionText.text = string.IsNullOrEmpty(data.localizedOverrideText)
                ? ScriptLocalization.Get(data.locaIdText)
                : data.localizedOverrideText;

            headerText.text = ScriptLocalization.Get(data.locaIdHeader);

            // Empty keys fall back to the yes and no labels.
            option1Text.text = ScriptLocalization.Get(data.locaIdOption1.IsNullOrEmpty() ? defaultOption1LocaId : data.locaIdOption1);
            option2Text.text = ScriptLocalization.Get(data.locaIdOption2.IsNullOrEmpty() ? defaultOption2LocaId : data.locaIdOption2);

            this.onOption1 = data.onOption1;
            this.onOption2 = data.onOption2;

            // Both callbacks are required because OnOption1 and OnOption2 call them without a null
            // check.
            Assert.IsTrue(onOption1 != null, "onOption1 != null");
            Assert.IsTrue(onOption2 != null, "onOption2 != null");
        }

        /// <summary>
        /// Only valid after UpdatePopup and before disable; outside that window the callback is
        /// null.
        /// </summary>
        public void OnOption1()
        {
            onOption1();
        }

        public void OnOption2()
        {
            onOption2();
        }

        protected override void OnDisable()
        {
            // Clearing the callbacks drops the references to the caller's closures once the popup
            // is hidden.
            onOption2 = null;
            onOption1 = null;
            base.OnDisable();
        }

        private void Awake()
        {
            Assert.IsTrue(headerText != null, "headerText != null");
            Assert.IsTrue(descriptionText != null, "descriptionText != null");
            Assert.IsTrue(option1Text != null, "yesText != null");
            Assert.IsTrue(option2Text != null, "noText != null");
        }
    }
}
