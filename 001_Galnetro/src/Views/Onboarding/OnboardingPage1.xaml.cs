/*
 * Code-behind for the first onboarding screen: the continue button pushes the second onboarding
 * page without animation.
 */
using System;
using Bradelin.Mobile.Core.Logging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galnetro.Views.Onboarding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingPage1
    {
        public OnboardingPage1()
        {
            InitializeComponent();
        }

        private async void ContinueButton_OnClicked(object sender, EventArgs e)
        {
            // Async void handlers rethrow uncaught exceptions on the UI context, so navigation
            // failures are logged here instead.
            try
            {
                await Navigation.PushAsync(new OnboardingPage2(), false);
            }
            catch (Exception exception)
            {
               LogService.Instance.LogError(exception);
            }
        }
    }
}
