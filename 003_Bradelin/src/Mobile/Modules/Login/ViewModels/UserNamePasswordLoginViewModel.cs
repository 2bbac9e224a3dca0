/*
 * Drives the email and password sign-in. Login sends the credentials through
 * ILoginModuleApiClient. On success it stores them in the login database, marks the user as not
 * anonymous and sets IsLoggedOn. A failed result clears the busy state, calls OnLoginError and
 * shows the server's error text. An exception is logged through ExceptionHandler.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Ioc;
using Galnetro.Core.i18n;
using Bradelin.Mobile.Core.Services.Common;
using Bradelin.Mobile.Core.Services.Exceptions;
using Bradelin.Mobile.Modules.Login.Api;
using Bradelin.Mobile.Modules.Login.Services;
using Bradelin.Mobile.Modules.Login.Storage;
using Xamarin.Forms;

namespace Bradelin.Mobile.Modules.Login.ViewModels
{
    public class UserNamePasswordLoginViewModel : LoginViewModelBase
    {
        private string _email;
        private string _password;
        private bool _rememberMe;

        public UserNamePasswordLoginViewModel()
        {
            // Clears only the password and keeps the email for another try.
            ClearPasswordCommand = new Command(() => Password = string.Empty);
        }

        public ICommand ClearPasswordCommand { get; }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        /// <summary>
        /// Kept in the login database, so the next start signs in by itself.
        /// </summary>
        public bool RememberMe
        {
            get => _rememberMe;
            set
            {
                // Written to the database only when the value changes, so setting the same value
                // again causes no write.
                if (SetProperty(ref _rememberMe, value))
                    Login1Database.Instance.UpdateRememberMe(value);
            }
        }

        public override async Task Login()
        {
            try
            {
                // a new sign-in: IsLoggedOn must change to true again for the login to be finished
                IsLoggedOn = false;
                IsBusy = true;
                IsBusyText = CoreResources.LoginIsBusy;

                // Email and Password are sent as they are, even when empty, and the server's
                // result decides.
                var result = await SimpleIoc.Default.GetInstance<ILoginModuleApiClient>().LoginAsync(Email, Password);
                if (!result.Success)
                {
                    IsBusy = false;
                    OnLoginError();
                    await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowError(result.ErrorDescription, CoreResources.ErrorTitle, CoreResources.Ok);
                    return;
                }

                // Reached only after a successful login, so a failed attempt never replaces the
                // stored credentials.
                Login1Database.Instance.UpdateLastLoginCredentials(Email, Password);
                // signed in with an account; AnonymousLoginViewModel and the auto login set it again for the device's login
                SimpleIoc.Default.GetInstance<IUserInfoService>().IsAnonymous = false;
                IsLoggedOn = true;
            }
            catch (Exception ex)
            {
                // IsBusy is reset here as well, so an exception does not leave the busy indicator
                // on.
                IsBusy = false;
                ExceptionHandler.Log(ex, true);
                OnLoginError();
            }
        }
    }
}
