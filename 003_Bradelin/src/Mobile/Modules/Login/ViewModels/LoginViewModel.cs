/*
 * Coordinates sign-in for the login module. Init creates fresh username/password and anonymous
 * child view models, subscribes to their IsLoggedOn changes and LoginError events, and tries an
 * automatic sign-in when the stored remember flag is set. When a child reports IsLoggedOn as true,
 * FinalizeLogin refreshes the user info, marks the login finished in Login1Database and raises the
 * completed and state-changed events. Login1Database is the shared persisted state for the
 * remember flag, the last credentials and the anonymous settings. Logout, CheckForAutoLogin and
 * RegisterAnonymousAsync use the child view models, so they need them set, which Init does.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Ioc;
using Galnetro.Core.i18n;
using Plugin.Connectivity;
using Bradelin.Api.Models.DataTransfer;
using Bradelin.Mobile.Core.Messages;
using Bradelin.Mobile.Core.Services.Common;
using Bradelin.Mobile.Core.Services.Exceptions;
using Bradelin.Mobile.Core.Storage.Models;
using Bradelin.Mobile.Core.ViewModels;
using Bradelin.Mobile.Modules.Login.Api;
using Bradelin.Mobile.Modules.Login.Helpers;
using Bradelin.Mobile.Modules.Login.Message;
using Bradelin.Mobile.Modules.Login.Services;
using Bradelin.Mobile.Modules.Login.Storage;
using Xamarin.Forms;

namespace Bradelin.Mobile.Modules.Login.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Backing field for IsLoggedOn; the setter raises PropertyChanged only when the value
        /// actually changes.
        /// </summary>
        private bool _isLoggedOn;
        /// <summary>
        /// Kept from the constructor and passed unchanged to the anonymous registration API call.
        /// </summary>
        private readonly Guid _vendorApiKey;
        private bool _isBiometricSupported;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Replaced with a new instance on each Init run, after the handlers are moved from the old
        /// instance to the new one.
        /// </summary>
        public UserNamePasswordLoginViewModel UpLoginViewModel { get; set; }
        public AnonymousLoginViewModel AnonymousLoginViewModel { get; set; }
        /// <summary>
        /// Created inline rather than in Init so the constructor can subscribe to its
        /// PasswordChanged event before any sign-in happens.
        /// </summary>
        public UserInfoViewModel UserInfoViewModel { get; set; }= new UserInfoViewModel();
        /// <summary>
        /// Set only at the end of Init's try block, so an Init that throws leaves it false and a
        /// later Init call runs again.
        /// </summary>
        public bool IsInitialized { get; private set; }

        public bool IsLoggedOn
        {
            get { return _isLoggedOn; }
            set
            {
                if (_isLoggedOn != value)
                {
                    _isLoggedOn = value;
                    OnPropertyChanged("IsLoggedOn");
                }
            }
        }

        public bool IsBiometricSupported
        {
            get => _isBiometricSupported;
            set => SetProperty(ref _isBiometricSupported, value);
        }

        public ICommand LogoutCommand { get; }
        public ICommand UseBiometricLoginCommand { get; }

        #endregion Properties

        #region Events

        #region LoginCompleted

        /// <summary>
        /// Private backing delegates let the public add accessors below reject a handler that is
        /// already subscribed.
        /// </summary>
        private event LoginCompletedEventHandler _loginCompleted;
        private event LoginFailedEventHandler _loginFailed;
        private event LogoutCompletedEventHandler _logoutCompleted;
        private event LoginStateChangedEventHandler _loginStateChanged;

        [Obsolete]
        public event LoginCompletedEventHandler LoginCompleted
        {
            add
            {
                // A handler already in the invocation list is not added again, so subscribing the
                // same handler twice still gives one call per raise and one remove fully
                // unsubscribes it.
                if (_loginCompleted == null || !_loginCompleted.GetInvocationList().Contains(value))
                {
                    _loginCompleted += value;
                }
            }
            remove => _loginCompleted -= value;
        }

        [Obsolete]
        public event LoginFailedEventHandler LoginFailed
        {
            add
            {
                if (_loginFailed == null || !_loginFailed.GetInvocationList().Contains(value))
                {
                    _loginFailed += value;
                }
            }
            remove => _loginFailed -= value;
        }

        [Obsolete]
        public event LogoutCompletedEventHandler LogoutCompleted
        {
            add
            {
                if (_logoutCompleted == null || !_logoutCompleted.GetInvocationList().Contains(value))
                {
                    _logoutCompleted += value;
                }
            }
            remove => _logoutCompleted -= value;
        }

        [Obsolete]
        public event LoginStateChangedEventHandler LoginStateChanged
        {
            add
            {
                if (_loginStateChanged == null || !_loginStateChanged.GetInvocationList().Contains(value))
                {
                    _loginStateChanged += value;
                }
            }
            remove => _loginStateChanged -= value;
        }

        /// <summary>
        /// Raises the specific event first and then LoginStateChanged; completion maps to LoggedIn,
        /// while both failure and logout map to LoggedOff.
        /// </summary>
        [Obsolete]
        protected virtual void OnLoginCompleted()
        {
            _loginCompleted?.Invoke();

            _loginStateChanged?.Invoke(new LoginStateEventArgs { LoginState = LoginStates.LoggedIn });
        }

        [Obsolete]
        protected virtual void OnLoginFailed()
        {
            _loginFailed?.Invoke();

            _loginStateChanged?.Invoke(new LoginStateEventArgs { LoginState = LoginStates.LoggedOff });
        }

        [Obsolete]
        protected virtual void OnLogoutCompleted()
        {
            _logoutCompleted?.Invoke();

            _loginStateChanged?.Invoke(new LoginStateEventArgs { LoginState = LoginStates.LoggedOff });
        }

        #endregion LoginCompleted

        #endregion Events

        #region CTor

        public LoginViewModel(Guid vendorApiKey)
        {
            _vendorApiKey = vendorApiKey;

            // The can-execute check always returns true, so the logout command is never disabled.
            LogoutCommand = new Command(ExecuteLogoutCommand, CanExecuteLogoutCommand);

            // the next sign-in, the automatic one too, uses the new password
            UserInfoViewModel.PasswordChanged += () =>
            {
                // Runs only when credentials are stored; the stored username is kept and only its
                // password is replaced with NewPassword.
                if (Login1Database.Instance.TryGetLastLoginCredentials(out var username, out var _))
                    Login1Database.Instance.UpdateLastLoginCredentials(username, UserInfoViewModel.NewPassword);
            };
        }

        #endregion CTor

        #region Commands

        private bool CanExecuteLogoutCommand()
        {
            return true;
        }

        private void ExecuteLogoutCommand()
        {
            Logout();
        }

        #endregion Commands

        #region Methods

        /// <summary>
        /// Because this is async void, callers cannot await it; they learn the outcome from the
        /// LoginInitializedMessage sent in the finally block.
        /// </summary>
        public async void Init()
        {
            // This return comes before the try, so a repeat call sends no second
            // LoginInitializedMessage.
            if (IsInitialized)
            {
                return;
            }

            bool isLoggedIn = false;
            try
            {
                IsBusy = true;
                IsBusyText = CoreResources.IsBusyText;
                // Unsubscribing the old child before replacing it stops a stale instance from
                // calling FinalizeLogin or OnLoginError on this view model.
                if (UpLoginViewModel != null)
                {
                    UpLoginViewModel.PropertyChanged -= LoginViewModelOnPropertyChanged;
                    UpLoginViewModel.LoginError -= OnLoginError;
                }

                UpLoginViewModel = new UserNamePasswordLoginViewModel();
                UpLoginViewModel.PropertyChanged += LoginViewModelOnPropertyChanged;
                UpLoginViewModel.LoginError += OnLoginError;

                if (AnonymousLoginViewModel != null)
                {
                    AnonymousLoginViewModel.PropertyChanged -= LoginViewModelOnPropertyChanged;
                    AnonymousLoginViewModel.LoginError -= OnLoginError;
                }
                AnonymousLoginViewModel = new AnonymousLoginViewModel();
                AnonymousLoginViewModel.PropertyChanged += LoginViewModelOnPropertyChanged;
                AnonymousLoginViewModel.LoginError += OnLoginError;

                // An automatic sign-in is tried only when the stored remember flag is set;
                // otherwise Init just builds the children and reports false.
                if (RememberMeActivated)
                {
                    UpLoginViewModel.RememberMe = RememberMeActivated;

                    IsBusyText = CoreResources.LoginIsBusy;

                    // The true argument makes CheckForAutoLogin check the remember flag again
                    // itself.
                    isLoggedIn = await CheckForAutoLogin(true);

                    // The child stays busy only when the automatic sign-in succeeded; on failure
                    // its busy flag is cleared.
                    UpLoginViewModel.IsBusy = isLoggedIn;
                    UpLoginViewModel.IsBusyText = CoreResources.LoginIsBusy;
                }

                IsInitialized = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.Log(ex, false);
                IsBusy = false;
            }
            finally
            {
                // Sent in every run that gets past the IsInitialized check, including failed ones;
                // isLoggedIn stays false if an exception happened before it was assigned.
                MessagingCenter.Send(new LoginInitializedMessage(isLoggedIn), "LoginInitializedMessage");
                // This overrides the assignment in the catch block: busy stays on only after a
                // successful automatic sign-in.
                IsBusy = isLoggedIn;
            }
        }

        /// <summary>
        /// Shared by both children: any child error clears the busy state and raises LoginFailed
        /// plus a LoggedOff state change.
        /// </summary>
        private void OnLoginError(object sender, EventArgs e)
        {
            IsBusy = false;
            OnLoginFailed();
        }

        /// <summary>
        /// Broadcasts an empty auth token first, then resets the child, the user info and this view
        /// model's flags, raises the logout events, and sends LogoutMessage last.
        /// </summary>
        public void Logout()
        {
            MessagingCenter.Send(new NewAuthTokenMessage(string.Empty), "NewAuthTokenMessage");

            UpLoginViewModel.IsLoggedOn = false;
            UpLoginViewModel.RememberMe = false;

            // Replacing the model with an empty UserInfoDto clears the user data that was shown.
            UserInfoViewModel.UpdateModel(new UserInfoDto());
            IsLoggedOn = false;
            IsBusy = false;

            OnLogoutCompleted();
            MessagingCenter.Send(new LogoutMessage(), "LogoutMessage");
        }

        /// <summary>
        /// Handles PropertyChanged from both children; only a change of IsLoggedOn to true starts
        /// FinalizeLogin, and a change to false is ignored.
        /// </summary>
        private void LoginViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName.Equals(nameof(LoginViewModelBase.IsLoggedOn)))
                {
                    var loginViewModel = sender as LoginViewModelBase;
                    if (loginViewModel != null && loginViewModel.IsLoggedOn)
                    {
                        // FinalizeLogin is async void and catches its own exceptions, so its
                        // failures do not reach the catch blocks here.
                        FinalizeLogin();
                    }
                }
            }
            catch (TaskCanceledException)
            {
                //Ignore
            }
            catch (Exception ex)
            {
                ExceptionHandler.Log(ex);
            }
        }

        /// <summary>
        /// If Refresh throws, the login-finished flag is not stored and the failure events fire
        /// instead of the completed ones.
        /// </summary>
        private async void FinalizeLogin()
        {
            try
            {
                await UserInfoViewModel.Refresh();

                // Written only after the user info refresh has returned.
                Login1Database.Instance.SetLoginFinished(true);

                OnLoginCompleted();
            }
            catch (TaskCanceledException ex)
            {
                ExceptionHandler.Log(ex, customErrorMessage: CoreResources.ErrorTaskCanceled);
                OnLoginFailed();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Log(ex);
                OnLoginFailed();
            }
        }

        /// <summary>
        /// Reads storage on every get and raises no change notification; the same holds for
        /// LoginFinished.
        /// </summary>
        public bool RememberMeActivated
        {
            get
            {
                return Login1Database.Instance.IsRemember();
            }
        }

        public bool LoginFinished
        {
            get
            {
                return Login1Database.Instance.LoginFinished();
            }
        }

        /// <summary>
        /// If the IsAnonymous setting exists and the last stored username parses as a Guid, that id
        /// is reused. Otherwise a new device id is registered with the API and the returned user id
        /// is saved as AnonymousUserId. For example, a stored email username does not parse as a
        /// Guid, so a new registration is made. The method then marks the app anonymous, turns on
        /// remember, stores the device id and signs in through the anonymous child.
        /// </summary>
        public async Task RegisterAnonymousAsync()
        {
            try
            {
                string deviceId = null;
                var isAnonymousSetting = Login1Database.Instance.AppSettings.GetByPk(AppSettingId.IsAnonymous.ToString());
                if (isAnonymousSetting != null
                    && Login1Database.Instance.TryGetLastLoginCredentials(out var lastLoginUsername, out var _)
                    && Guid.TryParse(lastLoginUsername, out var _))
                {
                    deviceId = lastLoginUsername;
                }

                if (string.IsNullOrEmpty(deviceId))
                {
                    var apiClient = SimpleIoc.Default.GetInstance<ILoginModuleApiClient>();
                    var anonymousDeviceId = LoginHelper.GetAnonymousDeviceId();
                    var result = await apiClient.RegisterAnonymousAsync(_vendorApiKey, anonymousDeviceId);
                    if (!result.Success)
                    {
                        // An unsuccessful API result becomes an exception, so it is logged and
                        // rethrown by the catch below.
                        throw new Exception(result.Message);
                    }

                    Login1Database.Instance.AppSettings.Save(new AppSetting
                    {
                        Id = AppSettingId.AnonymousUserId.ToString(),
                        Value = result.UserId
                    });

                    deviceId = anonymousDeviceId;
                }

                Login1Database.Instance.AppSettings.Save(new AppSetting
                {
                    Id = AppSettingId.IsAnonymous.ToString(),
                    Value = "true",
                });
                Login1Database.Instance.UpdateRememberMe(true);
                // The device id serves as both username and password; CheckForAutoLogin later
                // tells anonymous accounts apart because the username parses as a Guid.
                Login1Database.Instance.UpdateLastLoginCredentials(deviceId, deviceId);
                await AnonymousLoginViewModel.Login();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Log(ex, false);
                // Rethrown after logging, so the caller sees the failure.
                throw;
            }
        }

        /// <summary>
        /// Returns true only when credentials exist and both the username and the password are
        /// non-empty.
        /// </summary>
        public bool HasStoredCredentials()
        {
            var hasCredentials = Login1Database.Instance.TryGetLastLoginCredentials(out var lastLoginUserName, out var lastLoginPassword);
            return hasCredentials && (!string.IsNullOrEmpty(lastLoginUserName) && !string.IsNullOrEmpty(lastLoginPassword));
        }

        /// <summary>
        /// Returns true only when connectivity is supported and connected, both stored values are
        /// non-null, the remember check passes and UpLoginViewModel ends up logged on. When offline
        /// it returns false without touching IsBusy.
        /// </summary>
        public async Task<bool> CheckForAutoLogin(bool checkRememberFlag)
        {
            try
            {
                if (CrossConnectivity.IsSupported && CrossConnectivity.Current.IsConnected)
                {
                    // Passing false skips the stored flag; for example, with checkRememberFlag
                    // false and no flag stored, isRemember is still true.
                    bool isRemember = !checkRememberFlag || Login1Database.Instance.IsRemember();
                    if (Login1Database.Instance.TryGetLastLoginCredentials(out var lastLoginUsername, out var lastLoginPassword)
                        && lastLoginUsername  != null
                        && lastLoginPassword != null
                        && isRemember)
                    {
                        IsBusy = true;
                        IsBusyText = CoreResources.IsBusyText;

                        try
                        {
                            // A username that is not a Guid belongs to a real account, so leftover
                            // anonymous data is deleted before signing in. Anonymous ids also sign
                            // in through UpLoginViewModel here.
                            if (!Guid.TryParse(lastLoginUsername, out var _))
                            {
                                Login1Database.Instance.DeleteAnonymous();
                            }

                            UpLoginViewModel.Email = lastLoginUsername;
                            UpLoginViewModel.Password = lastLoginPassword;

                            await UpLoginViewModel.Login();

                            // Syncs the service's anonymous flag from storage after the login
                            // attempt, whatever account was used.
                            SimpleIoc.Default.GetInstance<IUserInfoService>().IsAnonymous =
                                Login1Database.Instance.IsAnonymous();

                            // Login can return without setting IsLoggedOn, and that counts as a
                            // failed automatic sign-in.
                            if (!UpLoginViewModel.IsLoggedOn)
                            {
                                IsBusy = false;
                                return false;
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.Log(ex);
                            IsBusy = false;
                            return false;
                        }
                        finally
                        {
                            // Runs on every path, so the password does not stay in the child's
                            // bindable property; the copy in Login1Database is kept.
                            UpLoginViewModel.Password = string.Empty;
                        }


                        // IsBusy is left true on success.
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner try, such as the connectivity or storage
                // calls; it clears busy and rethrows to the caller.
                ExceptionHandler.Log(ex, false);
                IsBusy = false;
                throw;
            }

            return false;
        }

        #endregion Methods
    }
}
