// Stand-in for UnityEngine.Assertions.Assert: a failed assertion logs an Assert message (Unity's default) and does not throw.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static bool raiseExceptions = false;

        static void Fail(string what, string message)
        {
            string text = "Assertion failure. " + what + (string.IsNullOrEmpty(message) ? "" : "\n" + message);
            if (raiseExceptions) throw new AssertionException(text);
            Debug.Write(LogType.Assert, text, System.Environment.StackTrace);
        }

        /// <summary>
        /// These checks always run here. Unity marks its Assert methods conditional on
        /// UNITY_ASSERTIONS, so in builds without that symbol the calls disappear.
        /// </summary>
        public static void IsTrue(bool condition) { IsTrue(condition, null); }
        public static void IsTrue(bool condition, string message) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition) { IsFalse(condition, null); }
        public static void IsFalse(bool condition, string message) { if (condition) Fail("Value was True", message); }
        public static void IsNull<T>(T value) where T : class { IsNull(value, null); }
        public static void IsNull<T>(T value, string message) where T : class
        {
            var o = value as Object;
            bool isNull = (object)o != null ? o == null : value == null;
            if (!isNull) Fail("Value was not Null", message);
        }
    }

    public class AssertionException : System.Exception
    {
        public AssertionException(string message) : base(message) { }
    }
}

namespace UnityEngine.Assertions.Comparers
{
    /// <summary>Compares floats within Unity's margin (the game imports this namespace and uses nothing of it).</summary>
    public class FloatComparer : System.Collections.Generic.IEqualityComparer<float>
    {
        public bool Equals(float a, float b) { return System.Math.Abs(a - b) <= 1E-05f; }
        public int GetHashCode(float obj) { return obj.GetHashCode(); }
    }
}
