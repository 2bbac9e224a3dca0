using System;

using Galnetro.Views.Login;

using GalaSoft.MvvmLight.Ioc;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Bradelin.Mobile.Core.Logging;
using Bradelin.Mobile.Core.Logging.Enums;

namespace Galnetro.Views.Onboarding
{
        [XamlCompilation(XamlCompilationOptions.Compile)]
        public partial class OnboardingPage4 : ContentPage
    {
        public OnboardingPage4()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Async void handler: an exception not caught here would escape to the UI thread, so the
        /// catch logs it instead.
        /// </summary>
        private async void ContinueButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                BusyIndicator.IsBusy = true;

                var loginViewModel = SimpleIoc.Default.GetInstance<Bradelin.Mobile.Modules.Login.Services.IUserInfoService>().GetLoginViewModel();
                // Set before the page change, so the login page opens with its view model already busy.
                loginViewModel.IsBusy = true;

                // The login page replaces the onboarding pages, so it is the root that registration and back return to.
                Application.Current.MainPage = new NavigationPage(new LoginPage { BindingContext = loginViewModel });
            }
            catch (Exception ex)
            {
                LogService.Instance.LogError(ex, EnLogSource.UI);
                BusyIndicator.IsBusy = false;
            }
        }
    }
}
