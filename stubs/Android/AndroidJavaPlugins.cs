// Part of the Android device stand-in (no Unity counterpart): the registry of C# replacements of the game's own Java
// plugin classes, by Java class name and method name. AndroidJavaObject / AndroidJavaClass calls land here.
using System;
using System.Collections.Generic;
using UnityEngine.AndroidPlugins;

namespace UnityEngine
{
    public static class AndroidJavaPlugins
    {
        /// <summary>One Java method (static or instance) of a replaced class: the call's arguments in, its result out.</summary>
        public delegate object JavaMethod(object[] args);

        static readonly Dictionary<string, Dictionary<string, JavaMethod>> classes = new Dictionary<string, Dictionary<string, JavaMethod>>();

        static AndroidJavaPlugins() { Reset(); }

        /// <summary>Registers (or replaces) the method of the Java class.</summary>
        public static void Register(string className, string methodName, JavaMethod method)
        {
            Dictionary<string, JavaMethod> methods;
            if (!classes.TryGetValue(className, out methods))
            {
                methods = new Dictionary<string, JavaMethod>();
                classes[className] = methods;
            }
            methods[methodName] = method;
        }

        /// <summary>Back to the built-in replacements only, with their records cleared.</summary>
        public static void Reset()
        {
            classes.Clear();
            NativeStopwatch.Register();
            NotificationScheduler.Register();
            UnityAndroidPermissions.Register();
            Sharing.Register();
            AdIdFetcher.Register();
        }

        /// <summary>Runs the registered method; a class or method with no replacement answers null (the default value).</summary>
        internal static object Invoke(string className, string methodName, object[] args)
        {
            Dictionary<string, JavaMethod> methods;
            JavaMethod method;
            if (className != null && classes.TryGetValue(className, out methods) && methods.TryGetValue(methodName, out method))
            {
                return method(args ?? new object[0]);
            }
            return null;
        }
    }
}
