using UnityEngine;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Provides access to android service that is used to request 
    /// android permissions
    /// </summary>
    public static class AndroidPermissionsManager
    {
        public static string CAMERA_PERMISSION = "android.permission.CAMERA";
        public static string WRITE_EXTERNAL_STORAGE_PERMISSION = "android.permission.WRITE_EXTERNAL_STORAGE";

        /// <summary>
        /// Cached after first use; the current Unity activity is looked up only once.
        /// </summary>
        static AndroidJavaObject activy;
        static AndroidJavaObject Activity
        {
            get
            {
                if (activy == null)
                    activy = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");

                return activy;
            }
        }

        static AndroidJavaObject permissionService;
        /// <summary>
        /// Created lazily on first call and reused; this needs the Java plugin class to be in the
        /// Android build.
        /// </summary>
        static AndroidJavaObject PermissionsService
        {
            get
            {
                if (permissionService == null)
                    permissionService = new AndroidJavaObject("com.unity3d.plugin.UnityAndroidPermissions");

                return permissionService;
            }
        }

        /// <summary>
        /// check if the permission is granted
        /// </summary>
        /// <param name="permissionName">name of permission to check, should be one of the CAMERA_PERMISSION-like constants in this class</param>
        public static bool IsPermissionGranted(string permissionName)
        {
            return PermissionsService.Call<bool>("IsPermissionGranted", Activity, permissionName);
        }

        /// <summary>
        /// request an android permission. If permission is not yet granted, a dialog will open allowing the user to grant or deny the requested permission
        /// </summary>
        /// <param name="permissionName">name of permission to check, should be one of the CAMERA_PERMISSION-like constants in this class</param>
        /// <param name="callback">object to be notified when permission was accepted or rejected</param>
        public static void RequestPermission(string permissionName, AndroidPermissionCallback callback)
        {
            RequestPermission(new string[] { permissionName }, callback);
        }

        /// <summary>
        /// request an android permission. If permission is not yet granted, a dialog will open allowing the user to grant or deny the requested permission
        /// </summary>
        /// <param name="permissionNames">array with names of permissions to check, should be one of the CAMERA_PERMISSION-like constants in this class</param>
        /// <param name="callback">object to be notified when permission was accepted or rejected</param>
        public static void RequestPermission(string[] permissionNames, AndroidPermissionCallback callback)
        {
            PermissionsService.Call("RequestPermissionAsync", Activity, permissionNames, callback);
        }
    }
}
