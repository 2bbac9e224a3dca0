/*
 * Second onboarding screen whose continue button pushes the third page without animation, logging
 * navigation failures.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Bradelin.Mobile.Core.Logging;
using Bradelin.Mobile.Core.Logging.Enums;

namespace Galnetro.Views.Onboarding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingPage2 : ContentPage
    {
        public OnboardingPage2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// An exception escaping this async void handler would reach no caller, so the try/catch
        /// keeps navigation errors inside the handler.
        /// </summary>
        async void ContinueButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new OnboardingPage3(), false);
            }
            catch (Exception exception)
            {
                LogService.Instance.LogError(exception);
            }
        }
    }
}
