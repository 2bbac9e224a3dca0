/*
 * Exposes a platform ILocalizationService through static members on a non-static class, created
 * lazily on first access. Because the shown factory returns null, IsSupported is false and Current
 * always throws NotImplementedException.
 */
using System;
using System.Linq;
using Bradelin.Mobile.Core.Logging;
using Bradelin.Mobile.Core.Services.I18n;

namespace Bradelin.Mobile.Plugin.Platform
{
    public class PlatformLocalizationService
    {
        /// <summary>
        /// PublicationOnly publishes the first factory result among concurrent callers and does not
        /// cache factory exceptions, so later reads run the factory again.
        /// </summary>
        static Lazy<ILocalizationService> implementation = new Lazy<ILocalizationService>(() => CreateLocalizationService(), System.Threading.LazyThreadSafetyMode.PublicationOnly);


        /// <summary>
        /// Gets if the plugin is supported on the current platform.
        /// </summary>
        public static bool IsSupported => implementation.Value != null;

        /// <summary>
        /// Current settings to use
        /// </summary>
        public static ILocalizationService Current
        {
            get
            {
                // Reading Value here triggers the factory on first access, and IsSupported does
                // the same.
                ILocalizationService ret = implementation.Value;
                if (ret == null)
                {
                    throw NotImplementedInReferenceAssembly();
                }
                return ret;
            }
        }

        static ILocalizationService CreateLocalizationService()
        {

            return null;
        }

        internal static Exception NotImplementedInReferenceAssembly() =>
              new NotImplementedException("This functionality is not implemented in the portable version of this assembly.  You should reference the NuGet package from your main application project in order to reference the platform-specific implementation.");
    }
}
