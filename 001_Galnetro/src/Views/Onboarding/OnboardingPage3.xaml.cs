/*
 * Shows a XAML-defined page whose button pushes OnboardingPage4 onto the navigation stack without
 * animation, and logs any navigation failure.
 */
using System;
using Bradelin.Mobile.Core.Logging;
using Bradelin.Mobile.Core.Logging.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galnetro.Views.Onboarding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingPage3 : ContentPage
    {
        public OnboardingPage3()
        {
            InitializeComponent();
        }

        private async void ContinueButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new OnboardingPage4(), false);
            }
            catch (Exception exception)
            {
                // An exception escaping an async void handler cannot be awaited or caught by the
                // caller, so it is caught and logged here instead.
                LogService.Instance.LogError(exception, EnLogSource.Module);
            }
        }
    }
}
