// Stand-in for TextMesh Pro's TMPro.TMP_InputField: a plain holder of the entered text; no keyboard here.
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }

        public string text { get; set; } = string.Empty;
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        /// <summary>Would focus the field and open the keyboard: there is none.</summary>
        public void ActivateInputField() { }
    }
}
