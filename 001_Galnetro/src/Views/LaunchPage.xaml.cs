/*
 * The launch screen's three button handlers each push a page onto the navigation stack, bound to a
 * view model taken from the IoC container's IUserInfoService. Login and anonymous entry both use
 * the login view model, and the anonymous path also awaits anonymous registration on it. Each
 * handler logs any exception through ExceptionHandler.Log, because an exception escaping an async
 * void handler would be rethrown on the UI context.
 */
using Galnetro.Views.Login;
using GalaSoft.MvvmLight.Ioc;
using Bradelin.Mobile.Core.Services.Exceptions;
using Bradelin.Mobile.Modules.Login.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galnetro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LaunchPage : ContentPage
    {
        public LaunchPage()
        {
            InitializeComponent();
        }

        private async void LoginButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new LoginPage()
                {
                    BindingContext = SimpleIoc.Default.GetInstance<IUserInfoService>().GetLoginViewModel()
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.Log(ex);
            }
        }

        private async void AnonymousButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // The login page opens the station list once the anonymous login completes.
                var loginViewModel = SimpleIoc.Default.GetInstance<IUserInfoService>().GetLoginViewModel();
                await Navigation.PushAsync(new LoginPage { BindingContext = loginViewModel });
                // This runs after the push, so the page is already bound to this same instance; if
                // registration throws, the exception is logged and the login page stays open.
                await loginViewModel.RegisterAnonymousAsync();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Log(ex);
            }
        }

        private async void RegistrationButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new RegistrationPage
                {
                    BindingContext = SimpleIoc.Default.GetInstance<IUserInfoService>().GetRegistrationViewModel()
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.Log(ex);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
