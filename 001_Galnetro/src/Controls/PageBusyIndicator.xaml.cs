/*
 * Shows or hides a busy view and an optional message through two bindable properties. Changing
 * IsBusy sets the whole view's visibility in its change callback, and changing IsBusyText fills
 * the BusyText element declared in the XAML, hiding it when the text is null or empty. Both
 * callbacks run only when a value actually changes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galnetro.Controls
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class PageBusyIndicator : ContentView
    {
        /// <summary>
        /// The default is false, but the callback runs only on a change, so visibility stays as
        /// declared until IsBusy first takes a different value.
        /// </summary>
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy),
            typeof(bool),
            typeof(PageBusyIndicator),
            default(bool), propertyChanged: IsBusy_OnChanged);

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public static readonly BindableProperty IsBusyTextProperty = BindableProperty.Create(nameof(IsBusyText),
            typeof(string),
            typeof(PageBusyIndicator),
            default(string), propertyChanged: IsBusyText_OnChanged);

        public string IsBusyText
        {
            get { return (string)GetValue(IsBusyTextProperty); }
            set { SetValue(IsBusyTextProperty, value); }
        }
        public PageBusyIndicator()
        {
            InitializeComponent();
        }
        static void IsBusy_OnChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var busyIndicator = bindable as PageBusyIndicator;
            if (busyIndicator == null)
            {
                return;
            }

            // Values that are not bool leave the current visibility unchanged.
            if (newvalue is bool busy)
            {
                busyIndicator.IsVisible = busy;
            }
        }

        static void IsBusyText_OnChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var busyIndicator = bindable as PageBusyIndicator;
            if (busyIndicator == null)
            {
                return;
            }
            // The null-conditional call makes null and "" both hide the message, while "Loading"
            // shows it.
            if (string.IsNullOrEmpty(newvalue?.ToString()))
            {
                busyIndicator.BusyText.Text = string.Empty;
                busyIndicator.BusyText.IsVisible = false;
            }
            else
            {
                busyIndicator.BusyText.Text = newvalue.ToString();
                busyIndicator.BusyText.IsVisible = true;
            }
        }
	}
}
