using Bradelin.Mobile.Core.Logging;
using System.Globalization;

namespace Bradelin.Mobile.Plugin.Platform
{
    public static class LocalizationServiceHelper
    {
        /// <summary>
        /// Try to get the requested culture information, if it can not be found, return the configured default culture information.
        /// If the configured default culture information can not be found return the current culture information.
        /// </summary>
        /// <param name="cultureCode">Culture code as given by IDevice.GetCurrentCultureInfo()</param>
        /// <param name="defaultCultureCode">The default culture desired to use when it can not be found</param>
        /// <param name="culture">The CultureInfo we obtained</param>
        /// <returns>True if the requested culture code was found; false if the method had to resort to using the fallbacks.</returns>
        public static bool TryGetCultureInfo(string cultureCode, string defaultCultureCode, out CultureInfo culture)
        {
            // Fallback order is the requested code, then defaultCultureCode, then CurrentCulture.
            // The out value is always assigned, and the method returns true only on the first
            // step.
            try
            {
                // An unknown name throws CultureNotFoundException. A null name throws
                // ArgumentNullException, which this catch does not handle.
                culture = CultureInfo.GetCultureInfo(cultureCode);
                return true;
            }
            catch (CultureNotFoundException cnfe)
            {
                // A missing culture is only logged at info level and does not count as an error.
                LogService.Instance.LogInfo(cnfe.Message, Core.Logging.Enums.EnLogSource.System);

                // With no default configured, the method goes straight to the device's current
                // culture.
                if (defaultCultureCode == null)
                {
                    culture = CultureInfo.CurrentCulture;
                }
                else
                {
                    try
                    {
                        culture = CultureInfo.GetCultureInfo(defaultCultureCode);
                    }
                    catch (CultureNotFoundException)
                    {
                        culture = CultureInfo.CurrentCulture;
                    }
                }
                return false;
            }
        }
    }
}
