/*
 * Code-behind for a login screen that switches between three panels: a button choice, an email and
 * password form, and an anonymous login form. OnAppearing subscribes to the view model's
 * LoginCompleted and LoginFailed events and picks which panel to show. OnDisappearing unsubscribes
 * and clears the password. The _preventUiActions flag lets a push to the registration or station
 * list page skip both hooks, so the subscriptions survive that navigation and the panels aren't
 * reset on return. A completed login pushes the guest station list, and a failed one clears the
 * busy state and the password.
 */
using System;
using GalaSoft.MvvmLight.Ioc;
using Galnetro.Controls;
using Galnetro.Core.i18n;
using Galnetro.Services.GuestRegistrationService;
using Galnetro.ViewModels;
using Bradelin.Common.Enums;
using Bradelin.Common.Models;
using Bradelin.Mobile.Core;
using Bradelin.Mobile.Core.Helpers;
using Bradelin.Mobile.Core.Logging;
using Bradelin.Mobile.Core.Logging.Enums;
using Bradelin.Mobile.Core.Services.Exceptions;
using Bradelin.Mobile.Modules.Login.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Galnetro.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPageBase<Bradelin.Mobile.Modules.Login.ViewModels.LoginViewModel>
    {
        /// <summary>
        /// Set just before this page pushes another page. While it is true, OnDisappearing keeps
        /// the event subscriptions and the next OnAppearing only clears the flag.
        /// </summary>
        bool _preventUiActions;

        public LoginPage()
        {
            InitializeComponent();
        }

        void LoginButton_OnClicked(object sender, EventArgs e)
        {
            ButtonsGrid.IsVisible = false;
            LoginGrid.IsVisible = true;
            PageHeader.HasBackButton = true;

            // An email value that parses as a Guid is cleared, so the form opens empty. Any other
            // non-empty email stays filled in.
            if (!string.IsNullOrEmpty(ViewModel.UpLoginViewModel.Email) && Guid.TryParse(ViewModel.UpLoginViewModel.Email, out _))
                ViewModel.UpLoginViewModel.Email = string.Empty;
        }

        void LoginWithUser_OnClicked(object sender, EventArgs e)
        {
            // This only shows the busy overlay. ViewModel_LoginCompleted or ViewModel_LoginFailed
            // clears it later.
            ViewModel.IsBusy = true;
            ViewModel.IsBusyText = CoreResources.LoginIsBusy;
        }

        void AnonymousButton_OnClicked(object sender, EventArgs e)
        {
            ButtonsGrid.IsVisible = false;
            AnonymousGrid.IsVisible = true;
            PageHeader.HasBackButton = true;
        }

        async void ForgotPassword_OnTapped(object sender, EventArgs e)
        {
            try
            {
                var forgotPasswordPage = new ForgotPasswordPage
                {
                    BindingContext = new Bradelin.Mobile.Modules.Login.ViewModels.ForgotPasswordViewModel()
                };

                await Navigation.TogglePage(forgotPasswordPage);
            }
            catch (Exception ex)
            {
                // Nothing awaits an async void handler, so exceptions are caught and logged here
                // instead of escaping.
                ex.Log();
            }             
        }

        async void LoginAnonymousButton_OnClicked(object sender, EventArgs e)
        {
            ViewModel.IsBusy = true;
            ViewModel.IsBusyText = CoreResources.AppIsLoading;
            ViewModel.AnonymousLoginViewModel.IsBusy = true;

            try
            {
                // Any existing session is ended before an anonymous registration starts.
                if (ViewModel.IsLoggedOn)
                    ViewModel.Logout();

                await ViewModel.RegisterAnonymousAsync();
            }
            catch (Exception ex)
            {
                ex.Log();
                // Busy flags are cleared here only on an exception. The success path leaves them
                // set.
                ViewModel.IsBusy = false;
                ViewModel.AnonymousLoginViewModel.IsBusy = false;
            }
        }

        async void RegistrationButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // Set before the push so OnDisappearing keeps the login handlers, and returning to
                // this page doesn't reset the visible panel.
                _preventUiActions = true;
                var registrationPage = new RegistrationPage
                {
                    BindingContext = SimpleIoc.Default.GetInstance<IUserInfoService>().GetRegistrationViewModel()
                };

                await Navigation.PushAsync(registrationPage);
            }
            catch (Exception ex)
            {
                ex.Log();
            }            
        }

        void ConfirmAnonymous_OnStateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            // IsChecked is nullable. A null state disables the button just as unchecked does.
            if (e.IsChecked != null)
            {
                LoginAnonymousButton.IsEnabled = e.IsChecked.Value;
            }
            else
            {
                LoginAnonymousButton.IsEnabled = false;
            }
        }

        async void ViewModel_LoginCompleted()
        {
            ViewModel.IsBusy = true;

            try
            {
                // The push below fires OnDisappearing, which returns early because of this flag.
                // The handlers are then removed explicitly after the push.
                _preventUiActions = true;
                ViewModel.IsLoggedOn = true;

                // Activate device for push notifications
                SimpleIoc.Default.GetInstance<IUserInfoService>().InitializePushNotifications(EnAppType.GuestApp);

                var stationListViewModel = new GuestStationListViewModel();
                // When registrations are still queued, the station list opens already showing its
                // loading text.
                if (SimpleIoc.Default.GetInstance<IGuestRegistrationService>().HasQueuedItems())
                {
                    stationListViewModel.IsBusy = true;
                    stationListViewModel.IsBusyText = Galnetro.I18n.TranslationResources.LoadRestaurant;
                }

                await Navigation.PushAsync(new GuestStationListPage
                {
                    BindingContext = stationListViewModel
                });

                // OnDisappearing kept the handlers for this push; a later login page (after logout) brings its own
                ViewModel.LoginCompleted -= ViewModel_LoginCompleted;
                ViewModel.LoginFailed -= ViewModel_LoginFailed;

                // After a successful login the password is dropped, and RememberMe is turned on
                // for the next visit.
                ViewModel.UpLoginViewModel.Password = string.Empty;
                ViewModel.UpLoginViewModel.RememberMe = true;

                // Going back to this page later shows the button panel rather than the form.
                ResetPage();
            }
            catch (Exception ex)
            {
                ex.Log();
                IsBusy = false;
            }
            finally
            {
                _preventUiActions = false;
                // A one-shot timer (returning false stops it) clears every busy flag and the busy
                // text 50 ms later. It runs whether the push succeeded or not.
                Device.StartTimer(TimeSpan.FromMilliseconds(50), () =>
                {
                    ViewModel.UpLoginViewModel.IsBusy = ViewModel.AnonymousLoginViewModel.IsBusy = ViewModel.IsBusy = false;
                    ViewModel.IsBusyText = string.Empty;
                    return false;
                });
            }
        }

        /// <summary>
        /// Failure clears all busy state and the password, and it turns RememberMe off.
        /// </summary>
        void ViewModel_LoginFailed()
        {
            ViewModel.IsBusy = false;
            ViewModel.IsBusyText = string.Empty;
            ViewModel.UpLoginViewModel.IsBusy = ViewModel.AnonymousLoginViewModel.IsBusy = false;
            ViewModel.UpLoginViewModel.ClearPasswordCommand.Execute(null);
            ViewModel.UpLoginViewModel.RememberMe = false;
        }
        /// <summary>
        /// Returns from either form to the button panel and clears any typed password.
        /// </summary>
        void HeaderBackButton_OnClicked(object sender, EventArgs e)
        {
            AnonymousGrid.IsVisible = false;
            LoginGrid.IsVisible = false;
            ButtonsGrid.IsVisible = true;
            PageHeader.HasBackButton = false;
            ViewModel.UpLoginViewModel.ClearPasswordCommand.Execute(null);
        }

        protected override void OnAppearing()
        {
            // iOS safe-area insets are stored on App and also applied to the header's top inset.
            App.SafeAreaPadding = On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();
            PageHeader.TopSafeInset = App.SafeAreaPadding.Top;
            

            PageHeader.CheckDevEnvironment();

            base.OnAppearing();

            // Coming back from a page pushed with the flag set, the flag is consumed. The existing
            // subscriptions and panels stay as they were.
            if (_preventUiActions)
            {
                _preventUiActions = false;
                return;
            }

            ViewModel.IsBusy = true;
            try
            {
                // Subscribed on each normal appearance. OnDisappearing removes them, so they don't
                // pile up.
                ViewModel.LoginCompleted += ViewModel_LoginCompleted;
                ViewModel.LoginFailed += ViewModel_LoginFailed;

                // A remembered email that is not a Guid opens the login form directly. An empty
                // email or a Guid value shows the button panel through ResetPage.
                if (!string.IsNullOrEmpty(ViewModel.UpLoginViewModel.Email) && !Guid.TryParse(ViewModel.UpLoginViewModel.Email, out _))
                {
                    PageHeader.HasBackButton = true;

                    ButtonsGrid.IsVisible = AnonymousGrid.IsVisible = false;

                    LoginGrid.IsVisible = true;
                }
                else
                {
                    ResetPage();
                }
            }
            catch (Exception e)
            {
                LogService.Instance.LogError(e);
            }
            finally
            {
                // Replaces the true set above with the child view models' state. For example, if
                // the login form is not busy and the anonymous form is busy, IsBusy is true and
                // the text comes from the anonymous form. The login form's text wins when both are
                // busy.
                ViewModel.IsBusy = ViewModel.UpLoginViewModel.IsBusy || ViewModel.AnonymousLoginViewModel.IsBusy;
                ViewModel.IsBusyText = ViewModel.UpLoginViewModel.IsBusy
                    ? ViewModel.UpLoginViewModel.IsBusyText
                    : ViewModel.AnonymousLoginViewModel.IsBusy
                        ? ViewModel.AnonymousLoginViewModel.IsBusyText
                        : string.Empty;
            }
        }

        void ResetPage()
        {
            ButtonsGrid.IsVisible = true;
            LoginGrid.IsVisible = false;
            AnonymousGrid.IsVisible = false;
            PageHeader.HasBackButton = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Skipped while this page is pushing another page, so the handlers and the password
            // stay intact.
            if (_preventUiActions)
                return;

            ViewModel.LoginCompleted -= ViewModel_LoginCompleted;
            ViewModel.LoginFailed -= ViewModel_LoginFailed;
            ViewModel.UpLoginViewModel.ClearPasswordCommand.Execute(null);
            ViewModel.IsBusy = false;
        }

        protected override bool OnBackButtonPressed()
        {
            // Hardware back closes an open form back to the buttons. Both branches return true, so
            // the back button never leaves this page.
            if (PageHeader.HasBackButton)
            {
                ResetPage();
                return true;
            }
            
            return true;
        }
    }
}
