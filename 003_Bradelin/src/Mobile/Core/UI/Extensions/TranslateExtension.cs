/*
 * XAML markup extension that translates its Text key against the CoreResources table, with lookup
 * and fallback inherited from TranslateExtensionBase.
 */
using GalaSoft.MvvmLight.Ioc;
using Galnetro.Core.i18n;
using Bradelin.Mobile.Core.Services.I18n;
using System.Resources;
using Xamarin.Forms;

namespace Bradelin.Mobile.Core.UI.Extensions
{
    [ContentProperty("Text")]
    public class TranslateExtension : TranslateExtensionBase
    {
        protected override ResourceManager GetResourceManager()
        {
            return new ResourceManager(typeof(CoreResources));
        }
    }
}
