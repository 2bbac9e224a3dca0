/*
 * Turns XAML Text keys into localized strings. The culture is fixed once at construction from the
 * registered ILocalizationService, lookups use the subclass's ResourceManager, and a missing entry
 * falls back to the key itself.
 */
using GalaSoft.MvvmLight.Ioc;
using Bradelin.Mobile.Core.Services.I18n;
using System;
using System.Globalization;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Bradelin.Mobile.Core.UI.Extensions
{
    [ContentProperty("Text")]
    public abstract class TranslateExtensionBase : IMarkupExtension
    {
        readonly CultureInfo _culture;

        public string Text { get; set; }

        public TranslateExtensionBase()
        {
            // Construction throws when SimpleIoc has no localization service, so it must be
            // registered before any XAML using these extensions loads.
            if (!SimpleIoc.Default.IsRegistered<ILocalizationService>())
            {
                _culture = CultureInfo.CurrentUICulture;
                throw new Exception("Missing localization service.");
            }
            var localizationService = SimpleIoc.Default.GetInstance<ILocalizationService>();
            _culture = localizationService.GetCurrentCultureInfo();
        }

        protected abstract ResourceManager GetResourceManager();

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";

            var translation = GetResourceManager().GetString(Text, _culture);

            if (translation == null)
                translation = Text;

            // The escaped \r\n is replaced before \n. In the other order, a literal \r would be
            // left before the line break.
            return translation
                .Replace(@"\r\n", Environment.NewLine)
                .Replace(@"\n", Environment.NewLine);
        }
    }
}
