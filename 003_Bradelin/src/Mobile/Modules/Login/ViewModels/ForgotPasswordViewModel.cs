/*
 * View model for a forgot-password form. The command can run only while Email is non-empty;
 * running it shows a busy indicator, sends the vendor API key and email to the login API client,
 * then shows either a success message or the server's error message. Busy state is set and cleared
 * on the main thread.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Ioc;
using Galnetro.Core.Modules.Login.i18n;
using Plugin.Connectivity;
using Bradelin.Common.Enums;
using Bradelin.Common.Models;
using Bradelin.Mobile.Core.Api.Contracts.Base;
using Bradelin.Mobile.Core.Helpers;
using Bradelin.Mobile.Core.Services.Common;
using Bradelin.Mobile.Core.Services.Exceptions;
using Bradelin.Mobile.Core.ViewModels;
using Bradelin.Mobile.Modules.Login.Api;
using Xamarin.Essentials;


namespace Bradelin.Mobile.Modules.Login.ViewModels
{
    public class ForgotPasswordViewModel : ViewModelBase
    {
        private string _email;

        public ForgotPasswordViewModel()
        {
            // CanExecuteForgotPasswordCommand acts as the guard, so the command is tied to the
            // Email property.
            ForgotPasswordCommand = RegisterCommand(ExecuteForgotPasswordCommand, CanExecuteForgotPasswordCommand);
        }

        public string Email
        {
            get => _email;
            set
            {
                // Unchanged values return early, so no PropertyChanged event fires for them.
                if (_email == value)
                    return;

                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        public ICommand ForgotPasswordCommand { get; private set; }

        private bool CanExecuteForgotPasswordCommand()
        {
            return !string.IsNullOrEmpty(Email);
        }

        /// <summary>
        /// An async void command handler; the try/catch below keeps exceptions from escaping it.
        /// </summary>
        private async void ExecuteForgotPasswordCommand()
        {
            // Queued on the main thread rather than awaited, so the request below may start before
            // the busy text appears.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                IsBusy = true;
                IsBusyText = LoginTranslation.RequestInProgress;
            });

            try
            {
                var vendorKey = SimpleIoc.Default.GetInstance<IAppHelper>().GetVendorApiKey();

                var response = await SimpleIoc.Default.GetInstance<ILoginModuleApiClient>().ForgotPasswordAsync(vendorKey, Email);

                if (response.Success)
                {
                    await SimpleIoc.Default.GetInstance<ISofa1DialogService>()
                        .ShowMessage(LoginTranslation.RequestInProgressCheckEmail, LoginTranslation.RequestSuccessful);
                    // Clearing Email after success makes the command's guard false until a new
                    // address is typed.
                    Email = string.Empty;
                }
                else
                {
                    await SimpleIoc.Default.GetInstance<ISofa1DialogService>()
                        .ShowError(response.Message, Galnetro.Core.i18n.CoreResources.ErrorTitle,
                            Galnetro.Core.i18n.CoreResources.Ok);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the user sees no dialog for them.
                ExceptionHandler.Log(ex);
            }
            finally
            {
                // Runs on success, error response and exception alike, so the busy indicator is
                // always cleared.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;
                    IsBusyText = string.Empty;
                });
            }
        }
    }
}
