// Stand-in for Firebase.Analytics (FirebaseAnalytics, Parameter): no analytics service here; it records the events it is given.
using System.Collections.Generic;

namespace Firebase.Analytics
{
    /// <summary>An event parameter: a name with a text or a number.</summary>
    public class Parameter
    {
        public Parameter(string name, string value) { Name = name; Value = value; }
        public Parameter(string name, double value) { Name = name; Value = value; }

        public string Name { get; private set; }
        public object Value { get; private set; }
    }

    public static class FirebaseAnalytics
    {
        /// <summary>Recorded: the events LogEvent was given, in order.</summary>
        public static readonly List<KeyValuePair<string, Parameter[]>> StandInEvents = new List<KeyValuePair<string, Parameter[]>>();

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            StandInEvents.Add(new KeyValuePair<string, Parameter[]>(name, parameters));
        }

        public static void SetUserId(string id) { }
    }
}
