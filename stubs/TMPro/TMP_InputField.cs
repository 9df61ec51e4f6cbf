// Stand-in for TextMesh Pro's TMPro.TMP_InputField: a plain holder of the entered text; the device's keyboard
// (Engine.Type) types into the field last activated.
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }

        public string text { get; set; } = string.Empty;
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        /// <summary>The field the keyboard types into: the one last activated.</summary>
        internal static TMP_InputField focused;

        /// <summary>Focuses the field: the keyboard types into it.</summary>
        public void ActivateInputField() { focused = this; }
    }
}
