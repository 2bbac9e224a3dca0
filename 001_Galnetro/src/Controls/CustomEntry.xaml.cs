/*
 * Composite entry control whose label text, value, keyboard type and password flag are bindable
 * properties, so a page can bind them like those of a plain Entry.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galnetro.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomEntry : ContentView
    {
        public static readonly BindableProperty EntryNameProperty = BindableProperty.Create(nameof(EntryName),
            typeof(string), typeof(CustomEntry), default(string));

        /// <summary>
        /// The only property here whose default binding mode is TwoWay. A binding to EntryValue
        /// therefore writes changes back to its source without the binding site naming a mode; the
        /// other three properties flow one way unless told otherwise.
        /// </summary>
        public static readonly BindableProperty EntryValueProperty = BindableProperty.Create(nameof(EntryValue),
            typeof(string), typeof(CustomEntry), default(string), BindingMode.TwoWay);

        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard),
            typeof(Keyboard), typeof(CustomEntry), Keyboard.Default);

        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword),
            typeof(bool), typeof(CustomEntry), false);

        public string EntryName
        {
            get => (string)GetValue(EntryNameProperty);
            set => SetValue(EntryNameProperty, value);
        }

        public string EntryValue
        {
            get => (string)GetValue(EntryValueProperty);
            set => SetValue(EntryValueProperty, value);
        }

        public Keyboard Keyboard
        {
            get => (Keyboard)GetValue(KeyboardProperty);
            set => SetValue(KeyboardProperty, value);
        }

        public bool IsPassword
        {
            get => (bool)GetValue(IsPasswordProperty);
            set => SetValue(IsPasswordProperty, value);
        }

        public CustomEntry()
        {
            InitializeComponent();
        }
    }
}
