/*
 * Checks how the hub gets its game configuration. It comes from the PlayerPrefs cache that Start
 * fills with the shipped GameConfiguration.json. It is replaced by a GetConfiguration lambda reply
 * when a handler is registered, and marked outdated when the reply is a handled version error.
 * Handlers are registered in beforeStart so they exist before the hub is built, and one
 * Engine.Step lets the request and its reply run.
 */
using System;
using System.IO;
using System.Text;
using Amazon.Lambda;
using Amazon.Lambda.Model;
using Belrino.Mahjong;
using LitJson;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Data
{
    [Collection("Engine")]
    public class GameConfigTests : IDisposable
    {
        public void Dispose()
        {
            DataFrameworkSetup.Stop();
        }

        /// <summary>
        /// The payload is the JSON as UTF-8 bytes; a non-null functionError marks the reply as a
        /// function error.
        /// </summary>
        private static InvokeResponse Reply(string json, string functionError = null)
        {
            return new InvokeResponse { Payload = new MemoryStream(Encoding.UTF8.GetBytes(json)), FunctionError = functionError };
        }

        [Fact]
        public void ConfigurationComesFromThePrefsCacheAndIsUpdatedByTheServer()
        {
            JsonData request = null;
            DataFrameworkSetup.Start(beforeStart: persistent =>
            {
                var configuration = JsonMapper.ToObject(File.ReadAllText(DataFrameworkSetup.RepoFile("004_Belrino/Data/GameConfiguration.json")));
                // Only the heart maxCount changes, from the shipped 5 to 7, so a 7 afterwards can
                // only have come from the server reply.
                configuration["goods"]["heart"]["maxCount"] = 7;
                var reply = new JsonData();
                reply["gameConfiguration"] = configuration;
                AmazonLambdaClient.RegisterHandler(DataFrameworkSetup.GetConfigurationArn, r =>
                {
                    request = JsonMapper.ToObject(r.Payload);
                    return Reply(reply.ToJson());
                });
            });
            var gameConfig = DataFramework.Instance.GameConfig;
            Engine.Step();

            Assert.True(request != null, "request != null");
            Assert.Equal(Application.version, request["clientVersion"].ToString());
            Assert.Equal(7, gameConfig.Goods.heart.maxCount);
            // The reply is also written back to the prefs cache, replacing the shipped
            // configuration.
            Assert.Contains("\"maxCount\":7", PlayerPrefs.GetString("GameConfiguration"));
            Assert.True(gameConfig.ConfigLoader.ServerConfigurationsReceived);
            Assert.False(gameConfig.ConfigLoader.IsVersionOutdated);
        }

        [Fact]
        public void TheCachedConfigurationIsUsedWithoutServer()
        {
            DataFrameworkSetup.Start();

            // 5 is the value in the shipped file, and UserData's MaxHearts follows it.
            Assert.Equal(5, DataFramework.Instance.GameConfig.Goods.heart.maxCount);
            Assert.Equal(5, DataFramework.Instance.UserData.Consumables.MaxHearts);
        }

        [Fact]
        public void AnOutdatedClientIsMarked()
        {
            // The loader reads the errorType as an outdated version and takes the errorMessage as
            // the update link.
            DataFrameworkSetup.Start(beforeStart: persistent => AmazonLambdaClient.RegisterHandler(DataFrameworkSetup.GetConfigurationArn,
                r => Reply("{\"errorType\":\"update Version Error\",\"errorMessage\":\"https://store.example/update\"}", "Handled")));
            Engine.Step();

            var loader = DataFramework.Instance.GameConfig.ConfigLoader;
            Assert.True(loader.IsVersionOutdated);
            Assert.Equal("https://store.example/update", loader.UpdateLink);
        }
    }
}
