/*
 * Subscribes to the view model's registration-completed event only while the page is visible. On
 * completion, it copies the entered email into the login view model and pops to the root page
 * without animation.
 */
using Galnetro.I18n;
using GalaSoft.MvvmLight.Ioc;
using Bradelin.Mobile.Core;
using Bradelin.Mobile.Core.Services.Exceptions;
using Bradelin.Mobile.Modules.Login.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galnetro.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationPage : ContentPageBase<Bradelin.Mobile.Modules.Login.ViewModels.RegistrationViewModel>
    {
        public RegistrationPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handle page events to register neccesary ViewModel events during page lifecycle
        /// </summary>
        #region Page LifeCycle Events

        private async void ViewModel_RegistrationCompleted(object sender, EventArgs e)
        {
            try
            {
                // The email is copied before navigating, so the login view model already holds it
                // when the root page shows.
                SimpleIoc.Default.GetInstance<IUserInfoService>().GetLoginViewModel().UpLoginViewModel.Email = ViewModel.Email;

                await Navigation.PopToRootAsync(false);
            }
            catch (Exception ex)
            {
                // The handler is async void, so an uncaught exception would escape to the
                // synchronization context; it is logged instead.
                ExceptionHandler.Log(ex);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ViewModel.ClearPasswordCommand.Execute(null);
            // Subscribing here and unsubscribing in OnDisappearing keeps repeated appearances from
            // adding duplicate handlers.
            ViewModel.RegistrationCompleted += ViewModel_RegistrationCompleted;

            // Resets any busy state left over from an earlier visit.
            ViewModel.IsBusy = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            ViewModel.RegistrationCompleted -= ViewModel_RegistrationCompleted;
        }
        #endregion
    }
}
