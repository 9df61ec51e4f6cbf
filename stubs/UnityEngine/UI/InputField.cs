// Stand-in for UnityEngine.UI.InputField / Dropdown: plain holders of the entered text and the chosen option; no keyboard here.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler
    {
        public class SubmitEvent : UnityEvent<string> { }

        public string text { get; set; } = string.Empty;
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        /// <summary>Would open the keyboard: there is none.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }

    public class Dropdown : Selectable
    {
        public class DropdownEvent : UnityEvent<int> { }

        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        int _value;

        [SerializeField] Text m_ItemText;

        /// <summary>The options' label: a serialized reference, as Unity's, so a built dropdown has one.</summary>
        public Text itemText { get { return m_ItemText; } set { m_ItemText = value; } }
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        /// <summary>Setting another value invokes onValueChanged.</summary>
        public int value
        {
            get { return _value; }
            set
            {
                if (_value == value) return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }

        public void AddOptions(List<string> texts)
        {
            foreach (string text in texts) options.Add(new OptionData(text));
        }
    }
}
