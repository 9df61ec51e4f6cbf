/*
 * Reads build identity from two places: a cloud build manifest loaded from Resources, and the
 * local git history queried through a shell process. Init loads the manifest lazily and caches it,
 * so HasCloudBuildInfo and GetCloudBuildInfo share one TextAsset. GetGitSHA does not use that
 * cache and starts a new process on every call.
 */
using System;
using Belrino.Extension;
using UnityEngine;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Collections.Generic;

namespace Belrino
{
    public static class BuildInfo
    {
        /// <summary>
        /// Set before the load, so a missing manifest is looked up only once and later calls keep
        /// the null result.
        /// </summary>
        private static bool Inited = false;
        private static TextAsset Manifest = null;

        private static void Init()
        {
            if (!Inited)
            {
                Inited = true;
                Manifest = Resources.Load<TextAsset>("UnityCloudBuildManifest.json");
            }
        }

        public static bool HasCloudBuildInfo()
        {
            Init();
            return Manifest != null;
        }

        public static string GetCloudBuildInfo()
        {
            Init();

            object output1 = null;
            object output2 = null;

            if (Manifest != null)
            {
                Dictionary<string, object> json = Json.Deserialize(Manifest.text) as Dictionary<string, object>;
                json.TryGetValue("buildNumber", out output1);
                json.TryGetValue("scmCommitId", out output2);
            }

            // Joins build number and commit id with no separator, and a missing key adds an empty
            // string; buildNumber 12 and scmCommitId "abc" give "12abc".
            return (output1 ?? string.Empty).ToString() + (output2 ?? string.Empty).ToString();
        }

        public static string GetGitSHA(bool abridged)
        {
            Process proc = new Process();
            // %h selects the abbreviated commit hash and %H the full one, and -n 1 limits output
            // to the latest commit.
            string command = "git log --pretty --format=%" + (abridged ? "h" : "H") + " -n 1";

            // Update based on user platform.
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                proc.StartInfo.FileName = "cmd";
                proc.StartInfo.Arguments = "/C " + command;
            }
            else
            {
                proc.StartInfo.FileName = "bash";
                proc.StartInfo.Arguments = "-c \"" + command + "\"";
            }
            // Runs git from the parent of the data folder, so it sees that directory's repository.
            proc.StartInfo.WorkingDirectory = Directory.GetParent(Application.dataPath).ToString();
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.RedirectStandardOutput = true;

            // Run the external process.
            proc.Start();

            // Grab the result.
            StringBuilder builder = new StringBuilder();
            // ReadToEnd blocks until the output stream closes, and the loop repeats until the
            // process has exited.
            do
            {
                builder.Append(proc.StandardOutput.ReadToEnd());
            }
            while (!proc.HasExited);

            // An exit code of 255 returns an empty string and discards any output that was read.
            if (proc.ExitCode == 255)
            {
                return string.Empty;
            }

            // Strips the trailing newline that git prints after the hash.
            return builder.ToString().TrimEnd('\n');
        }
    }
}
