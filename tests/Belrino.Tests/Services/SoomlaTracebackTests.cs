/*
 * Checks the Soomla traceback integration descriptors and the Soomla analytics dispatcher.
 * Descriptor reads an integration type's non-public static Instance property by reflection. The
 * theory checks that this property returns the same object every time, along with its names,
 * version and dependency paths, and that GetDependencies builds a new array on each call. The fact
 * creates two dispatchers and expects exactly one SoomlaTraceback object, placed in the
 * DontDestroyOnLoad scene.
 */
using System;
using System.Reflection;
using Belrino.Mahjong.AnalyticsDataDispatching;
using Soomla.Traceback;
using Soomla.Traceback.Integrations;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Services
{
    [Collection("Engine")]
    public class SoomlaTracebackTests : IDisposable
    {
        public void Dispose()
        {
            Belrino.Tests.Data.DataFrameworkSetup.Stop();
        }

        /// <summary>The descriptor Soomla finds by reflection, through its private Instance.</summary>
        private static NativeTracebackIntegration Descriptor(Type type)
        {
            // Instance is a static property, so GetValue is called with a null target.
            var instance = type.GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static);
            return (NativeTracebackIntegration)instance.GetValue(null);
        }

        [Theory]
        [InlineData(typeof(UnityAdsTracebackIntegration), "unityads", "UnityAds", "3.2.5")]
        public void DescriptorNamesItsIntegration(Type type, string name, string displayName, string version)
        {
            var descriptor = Descriptor(type);

            // Reading the property twice gives the same object, so the descriptor is a single
            // shared instance.
            Assert.Same(descriptor, Descriptor(type));
            Assert.Equal(name, descriptor.GetIntegrationName());
            Assert.Equal(displayName, descriptor.GetIntegrationDisplayName());
            Assert.Equal(version, descriptor.GetIntegrationVersion());
            // Both paths are built from the display name; for UnityAds, the iOS path ends in
            // libUnityAdsTracebackIntegration.a.
            Assert.Equal(new[]
            {
                "Plugins/iOS/SoomlaTraceback/lib" + displayName + "TracebackIntegration.a",
                "Plugins/Android/SoomlaTraceback/libs/" + displayName + "TracebackIntegration.jar",
            }, descriptor.GetDependencies());
            // Each call returns a new array, so changing one result cannot affect later calls.
            Assert.NotSame(descriptor.GetDependencies(), descriptor.GetDependencies());
            Assert.Equal("", descriptor.GetiOSClassName());
            Assert.Equal("", descriptor.GetAndroidClassName());
        }

        [Fact]
        public void TheSoomlaDispatcherStartsOneTracebackKeptAcrossScenes()
        {
            string folder = Belrino.Tests.Data.DataFrameworkSetup.NewFolder("soomla");
            // The engine is reset with the same new folder used for both of its folder arguments.
            Engine.Reset(folder, folder);

            new AnalyticsDataDispatcherSoomla("us-east-1:player");
            // A second dispatcher with the same identity must not start a second traceback object.
            new AnalyticsDataDispatcherSoomla("us-east-1:player");

            var instances = UnityEngine.Object.FindObjectsOfType<SoomlaTraceback>();
            Assert.Single(instances);
            // The DontDestroyOnLoad scene is where objects are kept across scene loads.
            Assert.Equal("DontDestroyOnLoad", instances[0].gameObject.scene.name);
            // The engine is quit here because Dispose only stops the data framework.
            Engine.Quit();
        }
    }
}
