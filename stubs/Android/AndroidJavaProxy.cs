// Stand-in for UnityEngine.AndroidJavaProxy: a C# object that implements a Java interface; the device stand-in's
// replacements call its methods by name through Invoke.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaProxy
    {
        public readonly AndroidJavaClass javaInterface;

        public AndroidJavaProxy(string javaInterface) : this(new AndroidJavaClass(javaInterface)) { }
        public AndroidJavaProxy(AndroidJavaClass javaInterface) { this.javaInterface = javaInterface; }

        /// <summary>Calls the C# method of that name and argument count, as Java calling the interface method does.</summary>
        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var method in GetType().GetMethods(flags))
            {
                if (method.Name == methodName && method.GetParameters().Length == args.Length)
                {
                    return method.Invoke(this, args) as AndroidJavaObject;
                }
            }
            throw new Exception("No such proxy method: " + methodName);
        }
    }
}
