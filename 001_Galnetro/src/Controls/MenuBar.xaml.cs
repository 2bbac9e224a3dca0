/*
 * Menu bar view whose home button can be hidden by binding and, when clicked, pops pages back to
 * the guest station list page.
 */
using System;
using System.Linq;
using Galnetro.Views;
using Bradelin.Mobile.Core.Services.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace Galnetro.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuBar : ContentView
    {
        /// <summary>
        /// Defaults to true, so the button shows unless a binding sets false.
        /// </summary>
        public static readonly BindableProperty IsHomeButtonVisibleProperty =
            BindableProperty.Create("IsHomeButtonVisible", typeof(bool), typeof(MenuBar), true,
                BindingMode.TwoWay, null, IsHomeButtonVisible_OnChanged);

        public bool IsHomeButtonVisible
        {
            get => (bool)GetValue(IsHomeButtonVisibleProperty);
            set => SetValue(IsHomeButtonVisibleProperty, value);
        }

        public MenuBar()
        {
            InitializeComponent();
            
            MenuContainer.Padding = new Thickness(0, 0, 0, App.SafeAreaPadding.Bottom);
        }

        static void IsHomeButtonVisible_OnChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            //display or hide home button

            var menuBar = bindable as MenuBar;
            if (menuBar == null)
                return;

            // Non-bool values are ignored, leaving visibility unchanged.
            if (!(newvalue is bool isVisible))
                return;

            menuBar.HomeButton.IsVisible = isVisible;
        }

        private async void HomeButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // Pops without animation until the top page is a GuestStationListPage or only the
                // root remains; a stack of [Root, List, Detail, Map] pops twice.
                while (Navigation.NavigationStack.Count > 1 && Navigation.NavigationStack.Last().GetType() != typeof(GuestStationListPage))
                    await Navigation.PopAsync(false);
            }
            catch (Exception ex)
            {
                // Errors while popping are logged, not rethrown, so the stack stays wherever
                // popping stopped.
                ExceptionHandler.Log(ex);
            }
        }
    }
}
