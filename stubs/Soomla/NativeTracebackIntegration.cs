// Stand-in for the Soomla Traceback SDK's Soomla.Traceback.Integrations.NativeTracebackIntegration: the base of the
// integration descriptors (001-003), each naming one ad network, its version, native files and class names.
namespace Soomla.Traceback.Integrations
{
    public abstract class NativeTracebackIntegration
    {
        /// <summary>The lowercase key of the integration.</summary>
        public abstract string GetIntegrationName();
        public abstract string GetIntegrationDisplayName();
        public abstract string GetIntegrationVersion();
        /// <summary>The native library files the integration needs, relative to the Assets folder.</summary>
        public abstract string[] GetDependencies();
        public abstract string GetiOSClassName();
        public abstract string GetAndroidClassName();
    }
}
