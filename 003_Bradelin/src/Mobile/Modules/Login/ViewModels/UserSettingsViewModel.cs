/*
 * Binds the settings page to the shared UserInfoViewModel from IUserInfoService, unless another
 * one is passed in, and offers a logout command.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.Ioc;
using Bradelin.Mobile.Core.ViewModels;
using Bradelin.Mobile.Modules.Login.Services;
using Xamarin.Forms;

namespace Bradelin.Mobile.Modules.Login.ViewModels
{
    /// <summary>
    /// The settings page: the signed-in user's details and password, and logging out.
    /// </summary>
    public class UserSettingsViewModel : ViewModelBase
    {
        public UserSettingsViewModel()
            : this(SimpleIoc.Default.GetInstance<IUserInfoService>().GetUserInfoViewModel())
        {
        }

        public UserSettingsViewModel(UserInfoViewModel userInfoViewModel)
        {
            UserInfoViewModel = userInfoViewModel;
            // The login view model is looked up when the command runs, so a login view model that
            // has been replaced since is the one that logs out.
            LogoutCommand = new Command(() => SimpleIoc.Default.GetInstance<IUserInfoService>().GetLoginViewModel().Logout());
        }

        public UserInfoViewModel UserInfoViewModel { get; }

        public ICommand LogoutCommand { get; }
    }
}
