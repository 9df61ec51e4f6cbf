// Stand-in for UnityEngine.AndroidJavaObject / AndroidJavaClass: the device's Java side. Calls reach the C# replacement
// registered for the Java class name in AndroidJavaPlugins; any other class, method or field answers default values.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string methodName, params object[] args) { AndroidJavaPlugins.Invoke(className, methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return Convert<T>(AndroidJavaPlugins.Invoke(className, methodName, args)); }
        public void CallStatic(string methodName, params object[] args) { AndroidJavaPlugins.Invoke(className, methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Convert<T>(AndroidJavaPlugins.Invoke(className, methodName, args)); }

        /// <summary>Java static fields are not modelled: every field reads as its default value.</summary>
        public T GetStatic<T>(string fieldName) { return default(T); }

        public void Dispose() { }

        static T Convert<T>(object value)
        {
            if (value == null) return default(T);
            if (value is T) return (T)value;
            return (T)System.Convert.ChangeType(value, typeof(T));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
