// Stand-in for I2 Localization's I2.Loc.Localize component and EventCallback: plain holders.
using UnityEngine;

namespace I2.Loc
{
    /// <summary>Names a method of a behaviour that is called when a text is localized.</summary>
    public class EventCallback
    {
        public MonoBehaviour Target;
        public string MethodName = string.Empty;
    }

    /// <summary>Marks a text of its game object for localization.</summary>
    public class Localize : MonoBehaviour
    {
        /// <summary>The term that is shown.</summary>
        public string FinalTerm;

        /// <summary>Called after the text was localized.</summary>
        public EventCallback LocalizeCallBack = new EventCallback();
    }
}
