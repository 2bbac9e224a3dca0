/*
 * Shows a background picture that switches between a plain image file and a logo image file,
 * driven by the bindable ShowWithLogo flag whose change callback swaps the source of the
 * XAML-defined BgImage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galnetro.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BackgroundImage : ContentView
    {
        const string BACKGROUND_WITH_LOGO = "background_logo.png";
        const string BACKGROUND = "background.png";

        public static readonly BindableProperty ShowWithLogoProperty =
            BindableProperty.Create(
                                 propertyName: "ShowWithLogo",
                                 returnType: typeof(bool),
                                 declaringType: typeof(BackgroundImage),
                                 defaultValue: false,
                                 defaultBindingMode: BindingMode.OneWay,
                                 propertyChanged: ShowWithLogoProperty_OnChanged);

        public bool ShowWithLogo
        {
            get => (bool)GetValue(ShowWithLogoProperty);
            set => SetValue(ShowWithLogoProperty, value);
        }

        public BackgroundImage()
        {
            InitializeComponent();

            // The change callback does not run while ShowWithLogo keeps its default false, so the
            // plain image is set here; without it the image stays empty until the flag becomes
            // true.
            BgImage.Source = BACKGROUND;
		}

        private static void ShowWithLogoProperty_OnChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is BackgroundImage owner && newvalue is bool showWithLogo)
            {
                // For example, binding ShowWithLogo to true switches to the logo file, and setting
                // it back to false restores the plain file.
                owner.BgImage.Source = showWithLogo ? BACKGROUND_WITH_LOGO : BACKGROUND;
            }
        }
    }
}
