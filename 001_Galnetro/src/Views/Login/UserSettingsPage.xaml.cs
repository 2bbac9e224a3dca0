/*
 * Code-behind for a settings page that shows or hides sections based on the user's state and lets
 * the user switch between production and development environments. OnAppearing sets section
 * visibility and the switch position from the stored environment, then sets _isInitialized. The
 * toggle handler confirms the switch, stores the new environment, broadcasts the matching API URL,
 * logs out and sends an environment message. If the user declines, it moves the switch back.
 */
using System;
using System.CodeDom.Compiler;
using GalaSoft.MvvmLight.Ioc;
using Galnetro.Core.i18n;
using Galnetro.Storage;
using Bradelin.Common.Enums;
using Bradelin.Mobile.Core.Helpers;
using Bradelin.Mobile.Core.Messages;
using Bradelin.Mobile.Core.Services.Common;
using Bradelin.Mobile.Core.Services.Exceptions;
using Bradelin.Mobile.Core.UI.Controls;
using Bradelin.Mobile.Core.ViewModels;
using Bradelin.Mobile.Modules.Login.Services;
using Bradelin.Mobile.Modules.Login.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Environment = Bradelin.Mobile.Core.Helpers.Environment;

namespace Galnetro.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserSettingsPage : ContentPage
    {
        private UserSettingsViewModel ViewModel => BindingContext as UserSettingsViewModel;
        /// <summary>
        /// Stays false until OnAppearing finishes, so the toggle handler ignores the IsToggled
        /// value that OnAppearing sets.
        /// </summary>
        private bool _isInitialized = false;

        private async void RegisterButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new RegistrationPage { BindingContext = SimpleIoc.Default.GetInstance<IUserInfoService>().GetRegistrationViewModel() });
            }
            catch (Exception ex)
            {
                // The exception is logged here because an exception escaping an async void handler
                // cannot be caught by its caller.
                ExceptionHandler.Log(ex);
            }
        }

        private async void DevEnvironmentSwitch_OnToggled(object sender, ToggledEventArgs e)
        {
            if (!_isInitialized)
            {
                return;
            }
            var env = Guest1Database.Instance.Environment;
            // Returns when the switch already matches the stored environment. For example, a true
            // value while the environment is Development needs no action. This also ends the
            // handler call raised by the revert at the bottom and by OnAppearing on later visits.
            if ((!e.Value && env == EnEnvironment.Production) || (e.Value && env != EnEnvironment.Production))
            {
                return;
            }
            if (await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowChoicePopup(CoreResources.SwitchEnvironmentMessage, CoreResources.Cancel, CoreResources.Yes, CoreResources.No) == CoreResources.Yes)
            {
                Environment targetEnvironment;
                // Any environment other than Production counts as "on", so switching from it
                // always targets Production.
                if (env == EnEnvironment.Production)
                {
                    targetEnvironment = Environment.Development;
                    await Guest1Database.Instance.SetEnvironment(EnEnvironment.Development);
                    MessagingCenter.Instance.Send(new ApiUrlChangedMessage(App.APISTAGING), "ApiUrlChangedMessage");
                }
                else
                {
                    targetEnvironment = Environment.Production;
                    await Guest1Database.Instance.SetEnvironment(EnEnvironment.Production);
                    MessagingCenter.Instance.Send(new ApiUrlChangedMessage(App.APIPROD), "ApiUrlChangedMessage");
                }
                SimpleIoc.Default.GetInstance<IUserInfoService>().GetLoginViewModel().Logout();
                MessagingCenter.Send<SetEnvironmentMessage>(new SetEnvironmentMessage { Environment = targetEnvironment }, "SetEnvironmentMessage");
                return;
            }           
            // Reached when the user picks anything but Yes. Setting the switch back raises this
            // handler again, and that call returns at the match check.
            DevEnvironmentSwitch.IsToggled = !e.Value;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var env = Guest1Database.Instance.Environment;
            UserSection.IsVisible = !SimpleIoc.Default.GetInstance<IUserInfoService>().IsAnonymous;
            AnonymousSection.IsVisible = SimpleIoc.Default.GetInstance<IUserInfoService>().IsAnonymous;
            PasswordSection.IsVisible = !SimpleIoc.Default.GetInstance<IUserInfoService>().IsAnonymous && SimpleIoc.Default.GetInstance<IUserInfoService>().GetUserInfoViewModel().IsPasswordChangeSupported;
            // Also shown whenever the environment is not Production, so the switch stays reachable
            // to go back.
            AdminSection.IsVisible = SimpleIoc.Default.GetInstance<IUserInfoService>().GetUserInfoViewModel().IsBetaTester || env != EnEnvironment.Production;
            DevEnvironmentSwitch.IsToggled = (env != EnEnvironment.Production);
            LogoutButton.IsVisible = true;
            _isInitialized = true;
         IsBusy = false;
        }        
    }
}
