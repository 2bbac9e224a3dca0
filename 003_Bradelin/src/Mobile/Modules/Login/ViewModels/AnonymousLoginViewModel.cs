/*
 * Logs in silently with the last stored credentials: only when both email and password are found
 * are they copied into the inherited fields and the username/password login run. After that login
 * finishes, the user info service is marked anonymous and remember-me is switched on; with missing
 * credentials the method does nothing.
 */
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using Bradelin.Mobile.Core.Logging;
using Bradelin.Mobile.Core.Logging.Enums;
using Bradelin.Mobile.Modules.Login.Services;
using Bradelin.Mobile.Modules.Login.Storage;

namespace Bradelin.Mobile.Modules.Login.ViewModels
{
    public class AnonymousLoginViewModel : UserNamePasswordLoginViewModel
    {
        public override async Task Login()
        {
            LogService.Instance.LogDebug("AnonymousLoginViewModel: Login", EnLogSource.System);
            Login1Database.Instance.TryGetLastLoginCredentials(out var email, out var password);

            if (email != null && password != null)
            {
                Email = email;
                Password = password;

                await base.Login();

                var userInfoService = SimpleIoc.Default.GetInstance<IUserInfoService>();
                userInfoService.IsAnonymous = true;

                Login1Database.Instance.UpdateRememberMe(true);
                
            }
             
        }
    }
}
