/*
 * Gives the XAML translate markup extension a ResourceManager built over TranslationResources, so
 * its Text keys resolve against those strings.
 */
using System.Resources;
using Bradelin.Mobile.Core.UI.Extensions;
using Xamarin.Forms;

namespace Galnetro.I18n
{
    [ContentProperty("Text")]
    public class TranslateExtension : TranslateExtensionBase
    {
        protected override ResourceManager GetResourceManager()
        {
            return new ResourceManager(typeof(TranslationResources));
        }
    }
}
