using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Belrino.Mahjong;
using LitJson;
using UnityEngine;
using UnityEngine.StandIn;

namespace Belrino.Tests.Data
{
    /// <summary>
    /// Starts the DataFramework hub as the game does, on a small world and the shipped game
    /// configuration in the PlayerPrefs cache. Credentials and lambdas, which the game reads from
    /// its hidden resources, are built from the test's own JSON and handed in.
    /// </summary>
    internal static class DataFrameworkSetup
    {
        internal const string GetConfigurationArn = "test:GetConfiguration";
        internal const string OnlineLoggerArn = "test:OnlineLogger";

        /// <summary>
        /// The run's own folder under the temp path: every folder a test makes sits in it, and Stop removes it.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "belrino-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// A new folder of the test's own, removed by Stop when the test ends.
        /// </summary>
        internal static string NewFolder(string name)
        {
            return Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Writes a file into the data folder's Resources, before Start lists them.
        /// </summary>
        internal static void WriteResource(string path, string text)
        {
            string file = Path.Combine(Root, "data", "Resources", path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        internal static string RepoFile(string relativePath)
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "004_Belrino")))
            {
                dir = dir.Parent;
            }

            return Path.Combine(dir.FullName, relativePath);
        }

        /// <summary>
        /// A fresh install, or with restart the same device started again.
        /// </summary>
        internal static DataFramework Start(bool restart = false, Action<string> beforeStart = null)
        {
            string data = Path.Combine(Root, "data");
            string persistent = Path.Combine(Root, "persistent");
            if (!restart && Directory.Exists(persistent))
            {
                Directory.Delete(persistent, true);
            }

            Directory.CreateDirectory(Path.Combine(data, "Resources"));
            File.WriteAllText(Path.Combine(data, "Resources", "Worlds.json"),
                "{\"$type\":\"Worlds\",\"worlds\":[{\"worldName\":\"City\",\"levelCount\":10,\"collectablesCount\":27,\"landmarkCount\":2,\"firstGatedLevelIndex\":4,\"secondGatedLevelIndex\":8}]}");
            File.WriteAllText(Path.Combine(data, "Resources", "GameParameters.json"),
                "{\"$type\":\"GameParametersObject\",\"maxWorlds\":1,\"pushPermissionRequestLevel\":{\"worldIndex\":0,\"levelIndex\":2}}");
            File.Copy(RepoFile("004_Belrino/Data/Resources/ChallengeGoals.json"), Path.Combine(data, "Resources", "ChallengeGoals.json"), true);

            Engine.Scripts = typeof(DataFramework).Assembly;
            Engine.Reset(data, persistent);
            Logger.Start();
            DropLoggers();
            Application.platform = RuntimePlatform.Android;
            if (!restart)
            {
                PlayerPrefs.SetString("gameVersion", Application.version);
                PlayerPrefs.SetString("GameConfiguration", File.ReadAllText(RepoFile("004_Belrino/Data/GameConfiguration.json")));
            }

            if (beforeStart != null)
            {
                beforeStart(persistent);
            }

            Engine.RegisterPrefab("DataFramework", () => Engine.BuildRoot(typeof(DataFramework), "DataFramework"));
            var framework = HandInServer();
            Engine.Step();
            return framework;
        }

        /// <summary>
        /// Ends a test: drops the loggers the hub added (a later test's app starts with none, as a new process
        /// would) and removes the test's folders.
        /// </summary>
        internal static void Stop()
        {
            DropLoggers();
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
        }

        private static void DropLoggers()
        {
            ((List<ILogger>)typeof(Logger).GetField("Loggers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        }

        /// <summary>
        /// The credentials and function names that the game reads from its hidden resources, handed in to the hub
        /// (its own loading of them fails and leaves these).
        /// </summary>
        internal static DataFramework HandInServer()
        {
            var framework = DataFramework.Instance;
            HandIn(framework.CredentialsObject, "credentials", JsonCredentials.CreateFromJson(JsonMapper.ToObject(CredentialsJson())));
            HandIn(framework.AwsLambda, "lambdas", Lambdas.CreateFromJson(JsonMapper.ToObject(LambdasJson())));
            return framework;
        }

        internal static void HandIn(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        internal static string CredentialsJson()
        {
            var entries = new JsonData();
            foreach (var field in typeof(JsonCredentials).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
            {
                var entry = new JsonData();
                entry["CredentialKey"] = field.Name;
                entry["CredentialValue"] = field.Name == "cognitoIdentityPoolId" ? "test-pool" : "test";
                entries.Add(entry);
            }

            var json = new JsonData();
            json["Credentials"] = entries;
            return json.ToJson();
        }

        internal static string LambdasJson()
        {
            var entries = new JsonData();
            foreach (var field in typeof(Lambdas).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
            {
                var entry = new JsonData();
                entry["FunctionName"] = field.Name;
                entry["FunctionArn"] = "test:" + field.Name.Replace("Arn", string.Empty);
                entries.Add(entry);
            }

            var json = new JsonData();
            json["Lambda"] = entries;
            return json.ToJson();
        }
    }
}
