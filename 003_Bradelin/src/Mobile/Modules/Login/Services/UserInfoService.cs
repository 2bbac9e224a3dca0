/*
 * Creates a single LoginViewModel on first use, keeps it, and hands out its UserInfoViewModel.
 * Every caller works on the same user state until InitializeLoginViewModel replaces it. A
 * registration view model is built fresh on each call. Push registration reads the device token
 * from the push service and posts it to the API, with both services taken from the IoC container.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using Bradelin.Common.Enums;
using Bradelin.Mobile.Core.Api;
using Bradelin.Mobile.Core.Services.Common;
using Bradelin.Mobile.Core.Services.Exceptions;
using Bradelin.Mobile.Modules.Login.ViewModels;
using Xamarin.Forms;

namespace Bradelin.Mobile.Modules.Login.Services
{
    /// <summary>
    /// Holds the one login view model of the app and what hangs on the signed-in user.
    /// </summary>
    public class UserInfoService : IUserInfoService
    {
        private readonly Guid _vendorApiKey;
        private LoginViewModel _loginViewModel;

        public UserInfoService(Guid vendorApiKey)
        {
            _vendorApiKey = vendorApiKey;
        }

        public bool IsLoggedIn { get; set; }

        public bool IsAnonymous { get; set; }

        public Task<bool> RefreshUserInfoAsync()
        {
            return GetUserInfoViewModel().Refresh();
        }

        public UserInfoViewModel GetUserInfoViewModel()
        {
            return GetLoginViewModel().UserInfoViewModel;
        }

        public LoginViewModel GetLoginViewModel()
        {
            // Built on first use. Calling InitializeLoginViewModel directly drops the kept view
            // model and starts again.
            if (_loginViewModel == null)
                InitializeLoginViewModel();
            return _loginViewModel;
        }

        public RegistrationViewModel GetRegistrationViewModel()
        {
            return new RegistrationViewModel(_vendorApiKey);
        }

        public bool IsManager(int stationId)
        {
            // False when the user has no list of managed stations, and also when the station is
            // not in the list.
            return GetUserInfoViewModel().ManagedStations?.Contains(stationId) == true;
        }

        public void InitializeLoginViewModel()
        {
            _loginViewModel = new LoginViewModel(_vendorApiKey);
        }

        /// <summary>
        /// async void lets callers start it without awaiting, so the catch logs failures that would
        /// otherwise escape an async void method.
        /// </summary>
        public async void InitializePushNotifications(EnAppType appType = EnAppType.ManagerApp)
        {
            try
            {
                await InitializePushNotificationsAsync(appType);
            }
            catch (Exception ex)
            {
                ExceptionHandler.Log(ex);
            }
        }

        /// <summary>
        /// Registers this device's push token with the server for the signed-in user.
        /// </summary>
        public async Task InitializePushNotificationsAsync(EnAppType appType = EnAppType.ManagerApp)
        {
            var token = await SimpleIoc.Default.GetInstance<IPushNotificationService>().GetDeviceTokenAsync();
            // With no stored token, nothing is sent to the server.
            if (string.IsNullOrEmpty(token))
                return;

            // Device type code: 1 for iOS and 2 for any other platform, Android included.
            var deviceType = Device.RuntimePlatform == Device.iOS ? 1 : 2;
            var result = await SimpleIoc.Default.GetInstance<ISofa1ApiClient>().RegisterPushDevice(token, deviceType, appType);
            if (!result.Success)
                throw new Exception(result.Message);
        }
    }
}
