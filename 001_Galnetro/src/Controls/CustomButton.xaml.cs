/*
 * Wraps an inner button in a ContentView and exposes its text, image, corner radius, background
 * colour and border colour as bindable properties. Clicks on the inner button reach
 * Button_OnClicked, which raises them again as this control's own Clicked event.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galnetro.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomButton : ContentView
    {
        /// <summary>
        /// Raised only from Button_OnClicked. The invocation is null-checked, so a click with no
        /// subscribers does nothing.
        /// </summary>
        public event EventHandler Clicked;

        public static readonly BindableProperty ButtonTextProperty = BindableProperty.Create(nameof(ButtonText),
            typeof(string), typeof(CustomButton), default(string));

        public static readonly BindableProperty ButtonImageSourceProperty = BindableProperty.Create(nameof(ButtonImageSource),
            typeof(ImageSource), typeof(CustomButton), default(ImageSource));

        /// <summary>
        /// Defaults to -1 rather than 0, so an unset radius differs from an explicit zero.
        /// GuestStationPage sets it to 5 for its menu button.
        /// </summary>
        public static readonly BindableProperty ButtonCornerRadiusProperty = BindableProperty.Create(nameof(ButtonCornerRadius),
            typeof(float), typeof(CustomButton), -1f);

        public static readonly BindableProperty ButtonBackgroundColorProperty = BindableProperty.Create(nameof(ButtonBackgroundColor),
            typeof(Color), typeof(CustomButton), Color.Default);

        public static readonly BindableProperty ButtonBorderColorProperty = BindableProperty.Create(nameof(ButtonBorderColor),
            typeof(Color), typeof(CustomButton), Color.Default);

        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        public ImageSource ButtonImageSource
        {
            get => (ImageSource)GetValue(ButtonImageSourceProperty);
            set => SetValue(ButtonImageSourceProperty, value);
        }

        public float ButtonCornerRadius
        {
            get => (float)GetValue(ButtonCornerRadiusProperty);
            set => SetValue(ButtonCornerRadiusProperty, value);
        }

        public Color ButtonBackgroundColor
        {
            get => (Color)GetValue(ButtonBackgroundColorProperty);
            set => SetValue(ButtonBackgroundColorProperty, value);
        }

        public Color ButtonBorderColor
        {
            get => (Color)GetValue(ButtonBorderColorProperty);
            set => SetValue(ButtonBorderColorProperty, value);
        }

        public CustomButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes the original event args on but swaps in this CustomButton as sender. Subscribers
        /// such as GuestStationPage's MenuButton_OnTapped therefore see the control they attached
        /// to, not the inner button.
        /// </summary>
        private void Button_OnClicked(object sender, EventArgs e)
        {
            Clicked?.Invoke(this, e);
        }
    }
}
