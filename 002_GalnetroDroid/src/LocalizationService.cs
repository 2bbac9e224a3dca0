/*
 * Reports the device's culture and applies a chosen culture to the current thread and as the
 * default for threads created later. Reset applies again the culture derived from the device
 * culture that was captured when the instance was built.
 */
using System.Globalization;
using System.Threading;
using Bradelin.Mobile.Core.Services.I18n;
using Bradelin.Mobile.Plugin.Platform;

namespace Galnetro.Droid
{
    /// <summary>
    /// The device's language as a .NET culture, and setting the culture the app uses.
    /// </summary>
    public class LocalizationService : ILocalizationService
    {
        /// <summary>
        /// Read once at construction, so later SetLocale calls do not change what
        /// GetCurrentCultureInfo and Reset go back to.
        /// </summary>
        private readonly CultureInfo _deviceCulture = CultureInfo.CurrentUICulture;

        public CultureInfo GetCurrentCultureInfo()
        {
            LocalizationServiceHelper.TryGetCultureInfo(_deviceCulture.Name, "en", out var culture);
            return culture;
        }

        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
            CultureInfo.DefaultThreadCurrentCulture = ci;
            CultureInfo.DefaultThreadCurrentUICulture = ci;
        }

        public void Reset()
        {
            SetLocale(GetCurrentCultureInfo());
        }
    }
}
