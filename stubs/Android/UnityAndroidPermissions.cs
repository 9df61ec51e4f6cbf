// Stand-in for the Java plugin com.unity3d.plugin.UnityAndroidPermissions: the runtime permission dialog. The player
// answers every request as AnswerGrant says; granted permissions stay granted.
using System.Collections.Generic;

namespace UnityEngine.AndroidPlugins
{
    public static class UnityAndroidPermissions
    {
        public const string ClassName = "com.unity3d.plugin.UnityAndroidPermissions";
        /// <summary>The callback methods the request calls on the AndroidJavaProxy, one call per permission.</summary>
        public const string GrantedMethod = "OnPermissionGranted";
        public const string DeniedMethod = "OnPermissionDenied";

        public static readonly HashSet<string> Granted = new HashSet<string>();
        /// <summary>What the player taps in the dialog: true grants, false denies.</summary>
        public static bool AnswerGrant;
        /// <summary>Every permission name asked for, in order.</summary>
        public static readonly List<string> Requested = new List<string>();

        internal static void Register()
        {
            Granted.Clear();
            Requested.Clear();
            AnswerGrant = true;
            // Instance methods: (activity, permission name) and (activity, permission names, callback proxy).
            AndroidJavaPlugins.Register(ClassName, "IsPermissionGranted", args => Granted.Contains((string)args[1]));
            AndroidJavaPlugins.Register(ClassName, "RequestPermissionAsync", args =>
            {
                var callback = (AndroidJavaProxy)args[2];
                foreach (var permission in (string[])args[1])
                {
                    Requested.Add(permission);
                    if (AnswerGrant)
                    {
                        Granted.Add(permission);
                    }
                    callback.Invoke(AnswerGrant ? GrantedMethod : DeniedMethod, new object[] { permission });
                }
                return null;
            });
        }
    }
}
