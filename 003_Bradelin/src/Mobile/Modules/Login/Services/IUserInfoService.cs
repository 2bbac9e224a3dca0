/*
 * User session state and access to the login, registration and user-info view models, plus a
 * per-station manager check and push notification setup after login.
 */
using System.Threading.Tasks;
using Bradelin.Common.Enums;
using Bradelin.Mobile.Modules.Login.ViewModels;

namespace Bradelin.Mobile.Modules.Login.Services
{
	public interface IUserInfoService
	{
		bool IsLoggedIn { get; set; }
	    bool IsAnonymous { set; get; }

        Task<bool> RefreshUserInfoAsync();
        UserInfoViewModel GetUserInfoViewModel();
	    LoginViewModel GetLoginViewModel();
	    RegistrationViewModel GetRegistrationViewModel();

        bool IsManager(int stationId);
        void InitializeLoginViewModel();

	    /// <summary>
	    /// Initialize push notifications after successful bradelin login.
	    /// </summary>
	    void InitializePushNotifications(EnAppType appType = EnAppType.ManagerApp);
	    /// <summary>
	    /// Both push setup variants default to the manager app type.
	    /// </summary>
	    Task InitializePushNotificationsAsync(EnAppType appType = EnAppType.ManagerApp);
	}
}
