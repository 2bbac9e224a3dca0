/*
 * Static entry point to a platform IEncodingService, created once by a lazy factory. The shown
 * factory returns null, so IsSupported reports false and reading Current throws the exception
 * built by NotImplementedInReferenceAssembly.
 */
using System;
using System.Linq;
using Bradelin.Mobile.Core.Services.I18n;

namespace Bradelin.Mobile.Plugin.Platform
{
    public static class PlatformEncodingService
    {
        /// <summary>
        /// With PublicationOnly, several threads may run the factory at once, and the first result
        /// is kept. An exception from the factory is not cached, so a later access tries again.
        /// </summary>
        static Lazy<IEncodingService> implementation = new Lazy<IEncodingService>(() => CreateEncodingService(), System.Threading.LazyThreadSafetyMode.PublicationOnly);


        /// <summary>
        /// Gets if the plugin is supported on the current platform.
        /// </summary>
        public static bool IsSupported => implementation.Value != null;

        /// <summary>
        /// Current settings to use
        /// </summary>
        public static IEncodingService Current
        {
            get
            {
                IEncodingService ret = implementation.Value;
                if (ret == null)
                {
                    throw NotImplementedInReferenceAssembly();
                }
                return ret;
            }
        }

        static IEncodingService CreateEncodingService()
        {

            return null;
        }

        internal static Exception NotImplementedInReferenceAssembly() =>
              new NotImplementedException("This functionality is not implemented in the portable version of this assembly.  You should reference the NuGet package from your main application project in order to reference the platform-specific implementation.");
    }
}
