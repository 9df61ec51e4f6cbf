using System;
using UnityEngine;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Java proxy handed to the permission plugin; it calls back once per permission with the
    /// permission's name, possibly from another thread.
    /// </summary>
    public class AndroidPermissionCallback : AndroidJavaProxy
    {
        private readonly Action<string> onGranted;
        private readonly Action<string> onDenied;

        public AndroidPermissionCallback(Action<string> onGranted, Action<string> onDenied)
            : base("com.unity3d.plugin.UnityAndroidPermissions$IPermissionRequestResult")
        {
            this.onGranted = onGranted;
            this.onDenied = onDenied;
        }

        public virtual void OnPermissionGranted(string permissionName)
        {
            if (onGranted != null)
            {
                onGranted(permissionName);
            }
        }

        public virtual void OnPermissionDenied(string permissionName)
        {
            if (onDenied != null)
            {
                onDenied(permissionName);
            }
        }
    }
}
