/*
 * Collects name, email, password and confirmation for a new account and submits them when
 * RegistrationCommand runs. The stored anonymous user id, if any, is sent to the registration API
 * along with the form fields and the vendor key. On success, local anonymous data is removed, the
 * email and password are saved as the last login credentials, a message is shown and
 * RegistrationCompleted is raised. An unsuccessful result is shown as an error dialog, and
 * exceptions are logged with a registration error message. ClearPasswordCommand empties both
 * password fields.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Ioc;
using Galnetro.Core.i18n;
using Bradelin.Api.Models;
using Bradelin.Mobile.Core.Services.Common;
using Bradelin.Mobile.Core.Services.Exceptions;
using Bradelin.Mobile.Core.Storage.Models;
using Bradelin.Mobile.Core.ViewModels;
using Bradelin.Mobile.Modules.Login.Api;
using Bradelin.Mobile.Modules.Login.Services;
using Bradelin.Mobile.Modules.Login.Storage;
using Xamarin.Forms;

namespace Bradelin.Mobile.Modules.Login.ViewModels
{
    public class RegistrationViewModel : ViewModelBase
    {
        #region Fields

        private string _name;
        private string _password;
        private string _passwordConfirm;
        private string _email;

        /// <summary>
        /// Passed unchanged to RegisterUserAsync.
        /// </summary>
        private Guid _vendorApiKey;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Like the other field setters here, this raises PropertyChanged only when the value
        /// differs.
        /// </summary>
        public string Email
        {
            get { return _email; }
            set
            {
                if (_email != value)
                {
                    _email = value;
                    OnPropertyChanged("Email");
                }
            }
        }

        public string PasswordConfirm
        {
            get { return _passwordConfirm; }
            set
            {
                if (_passwordConfirm != value)
                {
                    _passwordConfirm = value;
                    OnPropertyChanged("PasswordConfirm");
                }
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    OnPropertyChanged("Password");
                }
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        #endregion Properties

        #region CTor

        public RegistrationViewModel(Guid vendorApiKey)
        {
            // Both can-execute checks always return true, and the password and confirmation are
            // sent as entered without being compared here.
            RegistrationCommand = new Command(ExecuteRegistration, CanExecuteRegistration);
            ClearPasswordCommand = new Command(ExecuteClearPasswordCommand, CanExecuteClearPasswordCommand);
            _vendorApiKey = vendorApiKey;
        }

        #endregion CTor

        #region Commands

        public ICommand RegistrationCommand { get; }

        public ICommand ClearPasswordCommand { get; }

        #endregion Commands

        #region Events

        public event RegistrationCompletedEventHandler RegistrationCompleted;

        /// <summary>
        /// Raised only after the success message has been awaited and busy has been cleared.
        /// </summary>
        protected virtual void OnRegistrationCompleted()
        {
            RegistrationCompleted?.Invoke(this, new EventArgs());
        }

        #endregion Events

        #region Methods

        private bool CanExecuteRegistration(object arg)
        {
            return true;
        }

        /// <summary>
        /// This is async void, so every failure must be handled inside; the catch below logs it and
        /// clears busy.
        /// </summary>
        private async void ExecuteRegistration(object obj)
        {
            try
            {
                IsBusy = true;
                IsBusyText = CoreResources.IsBusyText;
                // Stays an empty string, not null, when no anonymous id is stored, so the API
                // always gets a string.
                var anonymousUserId = string.Empty;
                var anonymousUserIdSetting = Login1Database.Instance.AppSettings.GetByPk(AppSettingId.AnonymousUserId.ToString());
                if (anonymousUserIdSetting != null)
                {
                    anonymousUserId = anonymousUserIdSetting.Value;
                }

                var result = await SimpleIoc.Default.GetInstance<ILoginModuleApiClient>().RegisterUserAsync(Name, Email, Password, PasswordConfirm, _vendorApiKey, anonymousUserId);
                if (result.Success)
                {
                    // Cleanup runs only when an anonymous id existed; the user-info service's
                    // anonymous flag is cleared to match.
                    if (anonymousUserIdSetting != null)
                    {
                        Login1Database.Instance.DeleteAnonymous();
                        SimpleIoc.Default.GetInstance<IUserInfoService>().IsAnonymous = false;
                    }

                    // Saves the new credentials as the last ones stored; the remember flag is not
                    // changed here.
                    Login1Database.Instance.UpdateLastLoginCredentials(Email, Password);
                    await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowMessage(CoreResources.RegistrationSuccessful, CoreResources.Info);
                    IsBusy = false;
                    OnRegistrationCompleted();
                    return;
                }

                // An unsuccessful result clears busy before showing the server's message, and
                // RegistrationCompleted is not raised.
                IsBusy = false;
                await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowError(result.Message, CoreResources.ErrorTitle, CoreResources.Ok);
            }
            catch (Exception ex)
            {
                ExceptionHandler.Log(ex, true, CoreResources.RegistrationApiError, CoreResources.ErrorTitle);
                IsBusy = false;
            }
        }

        public bool CanExecuteClearPasswordCommand()
        {
            return true;
        }

        /// <summary>
        /// Each setter raises PropertyChanged only if that field was not already empty.
        /// </summary>
        public void ExecuteClearPasswordCommand()
        {
            Password = string.Empty;
            PasswordConfirm = string.Empty;
        }

        #endregion Methods
    }
}
