/*
 * Wraps a UserInfoDto model for binding. Most properties read or write the model directly and
 * raise change notification only when the value differs; a few are read-only pass-throughs.
 * Refresh loads the current user's info from the login API through UpdateModel, and
 * UpdateUserInfoCommand sends the model back and clears IsDirty on success. The change-password
 * fields live in this view model, not in the model. ChangePasswordCommand submits them and raises
 * PasswordChanged or PasswordChangeError; LoginViewModel handles PasswordChanged to update the
 * stored credentials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Ioc;
using Galnetro.Core.i18n;
using Galnetro.Core.Modules.Login.i18n;
using Bradelin.Api.Models.DataTransfer;
using Bradelin.Mobile.Core.Services.Common;
using Bradelin.Mobile.Core.ViewModels;
using Bradelin.Mobile.Modules.Login.Api;

namespace Bradelin.Mobile.Modules.Login.ViewModels
{
    public class UserInfoViewModel : ViewModelBase<UserInfoDto>
    {
        #region Fields

        /// <summary>
        /// Lazily filled cache; the first read asks IOperatingSystemService for the device id, and
        /// later reads reuse the cached value.
        /// </summary>
        private string _deviceId;

        private string _oldPassword;
        private string _newPassword;
        private string _confirmNewPassword;

        #endregion Fields

        #region Properties

        public string DeviceId
        {
            get
            {
                // Because the test is for null, a null Id from the service is requested again on
                // every read.
                if (_deviceId == null)
                {
                    _deviceId = SimpleIoc.Default.GetInstance<IOperatingSystemService>().Device.Id;
                }

                return _deviceId;
            }
        }

        public Guid UserId
        {
            get
            {
                return Model.UserId;
            }
            set
            {
                if (Model.UserId != value)
                {
                    Model.UserId = value;
                    OnPropertyChanged("UserId");
                }
            }
        }

        public string Firstname
        {
            get
            {
                return Model.Firstname;
            }
            set
            {
                if (Model.Firstname != value)
                {
                    Model.Firstname = value;
                    OnPropertyChanged("Firstname");
                }
            }
        }

        public string Lastname
        {
            get
            {
                return Model.Lastname;
            }
            set
            {
                if (Model.Lastname != value)
                {
                    Model.Lastname = value;
                    OnPropertyChanged("Lastname");
                }
            }
        }

        public string Email
        {
            get
            {
                return Model.Email;
            }
            set
            {
                if (Model.Email != value)
                {
                    Model.Email = value;
                    OnPropertyChanged("Email");
                }
            }
        }

        public string Phone
        {
            get
            {
                return Model.Phone;
            }
            set
            {
                if (Model.Phone != value)
                {
                    Model.Phone = value;
                    OnPropertyChanged("Phone");
                }
            }
        }

        /// <summary>
        /// Read-only pass-throughs with no setter, so they raise no change notification of their
        /// own; this also applies to the counts and SingleManagedStationId below.
        /// </summary>
        public bool IsSofaAdmin
        {
            get
            {
                return Model.IsSofaAdmin;
            }
        }

        public bool IsBetaTester
        {
            get
            {
                return Model.IsBetaTester;
            }
        }

        public Dictionary<int, string> Stations
        {
            get
            {
                return Model.Stations;
            }
            set
            {
                // The comparison is by reference: assigning a new dictionary with the same entries
                // still raises a change, while changing entries inside the current one raises
                // nothing.
                if (Model.Stations != value)
                {
                    Model.Stations = value;
                    OnPropertyChanged("Stations");
                }
            }
        }

        public List<int> ManagedStations
        {
            get
            {
                return Model.ManagedStations;
            }
            set
            {
                // This uses the same reference comparison as Stations, so adding to the existing
                // list raises no change.
                if (Model.ManagedStations != value)
                {
                    Model.ManagedStations = value;
                    OnPropertyChanged("ManagedStations");
                }
            }
        }

        public bool IsPasswordChangeSupported
        {
            get
            {
                return Model.IsPasswordChangeSupported;
            }
            set
            {
                if (Model.IsPasswordChangeSupported != value)
                {
                    Model.IsPasswordChangeSupported = value;
                    OnPropertyChanged("IsPasswordChangeSupported");
                }
            }
        }

        public int EnterpriseCount
        {
            get
            {
                return Model.EnterpriseCount;
            }
        }

        public int StationsWithoutEnterpriseCount
        {
            get
            {
                return Model.StationsWithoutEnterpriseCount;
            }
        }

        public int? SingleManagedStationId
        {
            get
            {
                return Model.SingleManagedStationId;
            }
        }

        #region ChangePassword
        /// <summary>
        /// The three password fields are kept outside the model, so UpdateUserInfoCommand never
        /// sends them.
        /// </summary>
        public string OldPassword
        {
            get
            {
                return _oldPassword;
            }
            set
            {
                if (_oldPassword != value)
                {
                    _oldPassword = value;
                    OnPropertyChanged("OldPassword");
                }
            }
        }

        /// <summary>
        /// LoginViewModel reads this when PasswordChanged fires, so it still holds the new value at
        /// that point; the command does not clear it.
        /// </summary>
        public string NewPassword
        {
            get
            {
                return _newPassword;
            }
            set
            {
                if (_newPassword != value)
                {
                    _newPassword = value;
                    OnPropertyChanged("NewPassword");
                }
            }
        }

        public string ConfirmNewPassword
        {
            get
            {
                return _confirmNewPassword;
            }
            set
            {
                if (_confirmNewPassword != value)
                {
                    _confirmNewPassword = value;
                    OnPropertyChanged("ConfirmNewPassword");
                }
            }
        }
        #endregion ChangePassword

        #endregion Properties

        #region Commands
        public ICommand UpdateUserInfoCommand { get; private set; }

        public ICommand ChangePasswordCommand { get; private set; }

        #endregion Commands

        #region Events

        /// <summary>
        /// Private backing delegates let the add accessors skip a handler that is already
        /// subscribed.
        /// </summary>
        private event PasswordChangedEventHandler _passwordChanged;
        private event PasswordChangeErrorEventHandler _passwordChangeError;

        public event PasswordChangedEventHandler PasswordChanged
        {
            add
            {
                // Adding the same handler twice stores it once, so it runs once per raise.
                if (_passwordChanged == null || !_passwordChanged.GetInvocationList().Contains(value))
                {
                    _passwordChanged += value;
                }
            }
            remove => _passwordChanged -= value;
        }

        public event PasswordChangeErrorEventHandler PasswordChangeError
        {
            add
            {
                if (_passwordChangeError == null || !_passwordChangeError.GetInvocationList().Contains(value))
                {
                    _passwordChangeError += value;
                }
            }
            remove => _passwordChangeError -= value;
        }
        #endregion Events

        #region CTor

        public UserInfoViewModel():base()
        {
            // Both constructors register the same two commands; they differ only in whether a
            // model is passed to the base.
            UpdateUserInfoCommand = RegisterCommand(ExecuteUpdateUserInfoCommand, CanExecuteUpdateUserInfoCommand);
            ChangePasswordCommand = RegisterCommand(ExecuteChangePasswordCommand, CanExecuteChangePasswordCommand);
        }

        public UserInfoViewModel(UserInfoDto userInfoDto) : base(userInfoDto)
        {
            UpdateUserInfoCommand = RegisterCommand(ExecuteUpdateUserInfoCommand, CanExecuteUpdateUserInfoCommand);
            ChangePasswordCommand = RegisterCommand(ExecuteChangePasswordCommand, CanExecuteChangePasswordCommand);
        }
        #endregion CTor

        #region Methods

        #region Command imlementation
        private bool CanExecuteUpdateUserInfoCommand()
        {
            return true;
        }

        /// <summary>
        /// This is async void. An unsuccessful result is turned into an exception, so API failures
        /// and thrown errors both reach the one catch, which shows ex.Message.
        /// </summary>
        private async void ExecuteUpdateUserInfoCommand()
        {
            try
            {
                IsBusy = true;
                IsBusyText = CoreResources.UpdatingUserInfo;

                var result = await SimpleIoc.Default.GetInstance<ILoginModuleApiClient>().UserInfoUpdateAsync(Model);
                if (!result.Success)
                {
                    throw new Exception(result.Message);
                }

                // Cleared only on success; after a failure the unsaved edits stay flagged as
                // dirty.
                IsDirty = false;
                IsBusy = false;
                IsBusyText = string.Empty;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                IsBusyText = string.Empty;
                await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowError(ex.Message, CoreResources.ErrorTitle, CoreResources.Ok);
                // Returning here skips the success message.
                return;
            }

            // Reached only when the update returned success.
            await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowMessage(CoreResources.Update_Success, CoreResources.InfoTitle, CoreResources.Ok);
        }

        private bool CanExecuteChangePasswordCommand()
        {
            return true;
        }

        /// <summary>
        /// On success, busy is cleared and PasswordChanged fires before the success dialog. On
        /// error, the dialog is awaited first and then PasswordChangeError fires, so busy stays on
        /// while the error is shown.
        /// </summary>
        private async void ExecuteChangePasswordCommand()
        {
            try
            {
                IsBusy = true;
                IsBusyText = LoginTranslation.IsChangingPassword;

                // The old, new and confirmation values are sent as entered and are not compared
                // here.
                var result = await SimpleIoc.Default.GetInstance<ILoginModuleApiClient>().ChangePasswordAsync(OldPassword, NewPassword, ConfirmNewPassword);
                if (!result.Success)
                {
                    throw new Exception(result.Message);
                }

                IsBusy = false;
                IsBusyText = string.Empty;
                _passwordChanged?.Invoke();
                await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowMessage(CoreResources.ChangePasswordSuccess, CoreResources.InfoTitle, CoreResources.Ok);
            }
            catch (Exception ex)
            {
                await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowError(ex.Message, CoreResources.ErrorTitle, CoreResources.Ok);
                _passwordChangeError?.Invoke();
                IsBusy = false;
                IsBusyText=string.Empty;
            }
        }
        #endregion Command imlementation

        /// <summary>
        /// An unsuccessful result returns false and leaves the model unchanged; exceptions from the
        /// API call reach the caller, and FinalizeLogin catches them.
        /// </summary>
        public async Task<bool> Refresh()
        {
            var result = await SimpleIoc.Default.GetInstance<ILoginModuleApiClient>().GetUserInfoAsync();
            if (result.Success)
            {
                UpdateModel(result.Data);
                return true;
            }

            return false;
        }

        #endregion Methods
    }
}
