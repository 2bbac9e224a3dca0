/*
 * Reads and sets the current culture, and resets the language.
 */
using System.Globalization;

namespace Bradelin.Mobile.Core.Services.I18n
{
    public interface ILocalizationService
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);

        /// <summary>
        /// Resets the language.
        /// </summary>
        void Reset();
    }
}
