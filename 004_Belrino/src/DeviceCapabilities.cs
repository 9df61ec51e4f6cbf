using System;
using UnityEngine;

/// <summary>
/// Check device capabilities and store them here.
/// </summary>
public class DeviceCapabilities : MonoBehaviour
{
    /// <summary>
    /// Can this device perform background blur.
    /// </summary>
    public bool CanBlur { get; private set; }

    /// <summary>
    /// Set only when the number after the first "-" in the OS string is at least 23.
    /// </summary>
    public bool PreDownloadWorlds { get; private set; }

    private void Awake()
    {
        CanBlur = false;
        PreDownloadWorlds = false;
        try
        {
            string configSplit = SystemInfo.operatingSystem;
            // Reads exactly three characters after the first "-"; with no "-", IndexOf gives -1
            // and reading starts at 0. Parse failures are caught below and leave both flags false.
            int versionNumber = int.Parse(configSplit.Substring(configSplit.IndexOf("-") + 1, 3));
            if (versionNumber >= 23)
            {
                PreDownloadWorlds = true;
            }
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }
}
