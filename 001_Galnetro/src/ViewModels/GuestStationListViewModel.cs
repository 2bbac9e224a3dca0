/*
 * Drives the guest station list screen: it opens the QR scanner or tests a code passed in,
 * restores the stored check-in, opens that station's page and shows the stored guest warning.
 * LoadCheckInInfoAsync fills _checkedInStationId and _stationIdentifier from storage, and
 * LoadStationCommand reads them, so stored info has to be loaded before a station is opened. A
 * non-empty string identifier opens the station page with GuestStationHashViewModel; otherwise the
 * Guid opens it with GuestStationLegacyViewModel. MessagingCenter subscriptions made in the
 * constructor deliver scanner-closed and guest-warning messages, and DisposeManaged removes them.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Galnetro.Api;
using Galnetro.Model;
using Galnetro.Messages;
using Galnetro.Services.QrCodeScannerService;
using Galnetro.Services.QrCodeScannerService.Messages;
using Galnetro.Storage;
using GalaSoft.MvvmLight.Ioc;
using Plugin.Permissions;
using Xamarin.Essentials;
using Bradelin.Mobile.Core;
using Bradelin.Mobile.Core.ViewModels;
using Bradelin.Mobile.Core.Services.Common;
using Bradelin.Mobile.Core.Logging;
using Xamarin.Forms;
using Galnetro.Core.i18n;
using Bradelin.Mobile.Core.Logging.Enums;
using Bradelin.Mobile.Core.Services.Exceptions;
using Page = Xamarin.Forms.Page;

namespace Galnetro.ViewModels
{
    public class GuestStationListViewModel : ViewModelBase
    {
        private bool _isScannerOpen;
        /// <summary>
        /// Holds the id returned by OpenScanner, so Scanner_OnClosed can ignore close messages that
        /// belong to another scan request.
        /// </summary>
        private Guid _lastScanRequestId;

        public bool IsScannerOpen
        {
            get => _isScannerOpen;
            private set => SetProperty(ref _isScannerOpen, value);
        }

        public ICommand RestaurantCheckInCommand { get; }
        public ICommand LoadStoredCheckInInfoCommand { get; }
        public ICommand LoadGuestWarningCommand { get; }
        public ICommand LoadStationCommand { get; }
        public ObservableCollection<GuestStationViewModel> GuestStations { get; } = new ObservableCollection<GuestStationViewModel>();

        private string _checkedInStationText;
        private bool _isCheckedIn;
        /// <summary>
        /// Filled from storage; null or Guid.Empty means there is no stored check-in by station
        /// Guid.
        /// </summary>
        private Guid? _checkedInStationId;
        private string _guestWarningText;
        private bool _hasNewGuestWarning;
        /// <summary>
        /// Filled from storage; when non-empty it takes precedence over the Guid in
        /// ExecuteLoadStationCommand.
        /// </summary>
        private string _stationIdentifier;

        public string CheckedInStationText
        {
            get => _checkedInStationText;
            private set => SetProperty(ref _checkedInStationText, value);
        }

        public bool IsCheckedIn
        {
            get => _isCheckedIn;
            private set => SetProperty(ref _isCheckedIn, value);
        }

        public string GuestWarningText
        {
            get => _guestWarningText;
            private set => SetProperty(ref _guestWarningText, value);
        }

        public bool HasNewGuestWarning
        {
            get => _hasNewGuestWarning;
            private set => SetProperty(ref _hasNewGuestWarning, value);
        }

        public GuestStationListViewModel()
        {
            RestaurantCheckInCommand = RegisterAsyncCommand(ExecuteRestaurantCheckInCommand, CanExecuteRestaurantCheckInCommand);
            LoadStoredCheckInInfoCommand = RegisterAsyncCommand(ExecuteLoadStoredCheckInInfoCommand, CanExecuteLoadStoredCheckInInfoCommand);
            LoadStationCommand = RegisterAsyncCommand(ExecuteLoadStationCommand, CanExecuteLoadStationCommand);
            LoadGuestWarningCommand = RegisterAsyncCommand(ExecuteLoadGuestWarningCommand, CanExecuteLoadGuestWarningCommand);

            // Subscriptions are keyed by the message type's name, which must match the key the
            // sender uses; DisposeManaged unsubscribes with the same keys.
            MessagingCenter.Subscribe<ScannerClosedMessage>(this, nameof(ScannerClosedMessage), Scanner_OnClosed);
            MessagingCenter.Subscribe<GuestWarningMessage>(this, nameof(GuestWarningMessage), GuestWarningMessage_OnReceived);

        }

        private bool CanExecuteRestaurantCheckInCommand(object obj)
        {
            return true;
        }
        /// <summary>
        /// A string parameter takes the test path and hands the code straight to TestQrCode without
        /// opening the camera; any other parameter starts the camera scanner.
        /// </summary>
        private async Task ExecuteRestaurantCheckInCommand(object obj)
        {
            IsBusy = true;
            if (obj is string code)
            {
                QrCodeScannerService.Instance.TestQrCode(code);
            }
            else
            {
                IsScannerOpen = true;
                try
                {
                    // Permission is requested only when the check does not already report Granted;
                    // a second refusal throws, so the catch block treats it like any other
                    // failure.
                    var cameraPermissions = await Permissions.CheckStatusAsync<Permissions.Camera>();
                    if (cameraPermissions != PermissionStatus.Granted)
                    {
                        cameraPermissions = await Permissions.RequestAsync<Permissions.Camera>();
                        if (cameraPermissions != PermissionStatus.Granted)
                        {
                            throw new Exception(CoreResources.MissingPermissionCamera);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Every failure here logs the error, shows it and opens the app settings so
                    // the user can grant the camera, then resets both busy and scanner flags
                    // before returning.
                    ExceptionHandler.Log(e);
                    await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowError(e, CoreResources.Error, CoreResources.Ok, null);
                    CrossPermissions.Current.OpenAppSettings();
                    IsScannerOpen = false;
                    IsBusy = false;
                    return;
                }

                // Opening the scanner is posted to the main thread and not awaited, so the command
                // finishes right away and the scan result arrives later through
                // ScannerClosedMessage.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        _lastScanRequestId = await QrCodeScannerService.Instance.OpenScanner("", "");

                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.Log(e);
                        await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowError(e, CoreResources.Error, CoreResources.Ok, null);
                        CrossPermissions.Current.OpenAppSettings();
                        IsScannerOpen = false;
                        IsBusy = false;
                    }
                });
            }
        }

        private bool CanExecuteLoadStoredCheckInInfoCommand(object obj)
        {
            return true;
        }
        private async Task ExecuteLoadStoredCheckInInfoCommand(object obj)
        {
            await LoadCheckInInfoAsync();
        }

        private bool CanExecuteLoadStationCommand(object obj)
        {
            return true;
        }
        private async Task ExecuteLoadStationCommand(object obj)
        {
            // The string identifier wins when set; for example, stored values of a Guid and "abc"
            // open the page with GuestStationHashViewModel.
            if(String.IsNullOrEmpty(_stationIdentifier))
                await LoadStation();
            else
                await LoadStationByHash();
        }

        private bool CanExecuteLoadGuestWarningCommand()
        {
            return true;
        }
        private async Task ExecuteLoadGuestWarningCommand()
        {
            await LoadGuestWarningAsync();
        }


        /// <summary>
        /// Declared async void because it is a message handler. IsScannerOpen is cleared for every
        /// close message, but busy state changes only when the id matches this screen's last
        /// request.
        /// </summary>
        private async void Scanner_OnClosed(ScannerClosedMessage message)
        {
            IsScannerOpen = false;

            if (_lastScanRequestId != message.ScanRequestId)
            {
                return;
            }

            // An aborted scan clears busy state and shows an error only when the message carries
            // one.
            if (message.IsAborted)
            {
                IsBusy = false;
                if (!string.IsNullOrEmpty(message.ErrorMessage))
                {
                    await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowMessage(message.ErrorMessage, I18n.TranslationResources.Error);
                }

                return;
            }

            // A completed scan only clears the busy state and text here.
            IsBusy = false;
            IsBusyText = string.Empty;
        }

        /// <summary>
        /// Every warning message reloads the stored warning, which also marks it as read.
        /// </summary>
        private async void GuestWarningMessage_OnReceived(GuestWarningMessage message)
        {
            await LoadGuestWarningAsync();
        }

        private async Task LoadStation()
        {
            // Without a stored station Guid the user sees the station-not-found message and
            // nothing is loaded.
            if (_checkedInStationId == null)
            {
                await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowMessage(I18n.TranslationResources.StationNotFoundText, I18n.TranslationResources.Error);
                return;
            }
            IsBusy = true;
            try
            {
                var result = await SimpleIoc.Default.GetInstance<IGuestModuleApiClient>().GetStationAsync(_checkedInStationId.Value);
                if (!result.Success)
                {
                    // Turning a failed result into an exception lets a single catch handle API,
                    // database and navigation errors with the same message, a log entry and the
                    // busy flag reset.
                    throw new Exception(result.Message);
                }

                var regDetails = await Guest1Database.Instance.GetGuestRegistrationDetailsAsync();
                await Application.Current.MainPage.Navigation.PushAsync(new Views.GuestStationPage()
                {
                    BindingContext = new GuestStationLegacyViewModel(_checkedInStationId.Value, null, false, result.Data, regDetails)
                });
                IsBusy = false;
            }
            catch (Exception e)
            {
                await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowMessage(I18n.TranslationResources.StationNotFoundText, I18n.TranslationResources.Error);
                LogService.Instance.LogError(e, EnLogSource.GuestApp);
                IsBusy = false;
            }
        }

        private async Task LoadStationByHash()
        {
            // This repeats the caller's check, so the method also shows station-not-found when it
            // is called directly with no identifier.
            if (String.IsNullOrEmpty(_stationIdentifier))
            {
                await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowMessage(I18n.TranslationResources.StationNotFoundText, I18n.TranslationResources.Error);
                return;
            }
            IsBusy = true;
            try
            {
                var result = await SimpleIoc.Default.GetInstance<IGuestModuleApiClient>().GetStationByHashAsync(_stationIdentifier);

                if (!result.Success)
                {
                    // As in LoadStation, a failed result becomes an exception so that one catch
                    // block shows the error, logs it and clears busy.
                    throw new Exception(result.Message);
                }

                var regDetails = await Guest1Database.Instance.GetGuestRegistrationDetailsAsync();
                await Application.Current.MainPage.Navigation.PushAsync(new Views.GuestStationPage()
                {
                    BindingContext = new GuestStationHashViewModel(_stationIdentifier, null, false, result.Data, regDetails)
                });
                IsBusy = false;
            }
            catch (Exception e)
            {
                await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowMessage(I18n.TranslationResources.StationNotFoundText, I18n.TranslationResources.Error);
                LogService.Instance.LogError(e, EnLogSource.GuestApp);
                IsBusy = false;
            }
        }

        private async Task LoadCheckInInfoAsync()
        {
            var restaurantInfo = await Guest1Database.Instance.GetCheckInRestaurantInfoAsync();
            _checkedInStationId = restaurantInfo.stationId;
            _stationIdentifier = restaurantInfo.stationHashId;
            var name = restaurantInfo.stationName;

            // Either a real Guid or a non-empty string identifier counts as checked in; for
            // example, Guid.Empty together with "" gives false and an empty CheckedInStationText.
            IsCheckedIn = (_checkedInStationId != null && _checkedInStationId != Guid.Empty) || !String.IsNullOrEmpty(_stationIdentifier);

            CheckedInStationText = IsCheckedIn
                ? string.Format(I18n.TranslationResources.StoredCheckInText, name)
                : string.Empty;
        }

        private async Task LoadGuestWarningAsync()
        {
            // With no stored warning the existing text and flag stay as they are.
            var guestWarning = await Guest1Database.Instance.GetGuestWarningAsync();
            if (guestWarning == null)
            {
                return;
            }

            // IsNew is read before it is cleared and saved, so the new-warning flag is raised only
            // on the first load of a given warning.
            HasNewGuestWarning = guestWarning.IsNew;

            // The "g" format gives the general date with short time in the current culture for
            // both ends of the warning period.
            GuestWarningText = string.Format(I18n.TranslationResources.CovidWarningText, guestWarning.StationName,
                string.Format("{0:g}", guestWarning.WarningStart),
                string.Format("{0:g}", guestWarning.WarningEnd));

            // Marking the warning as read and saving it means the next load reports
            // HasNewGuestWarning as false.
            guestWarning.IsNew = false;
            await Guest1Database.Instance.SaveGuestWarningAsync(guestWarning);
        }

        public override async Task InitializeAsync()
        {
            // The guest warning is loaded before the base initialization runs.
            await LoadGuestWarningAsync();
            await base.InitializeAsync();
        }

        protected override void DisposeManaged()
        {
            MessagingCenter.Instance.Unsubscribe<ScannerClosedMessage>(this, nameof(ScannerClosedMessage));
            MessagingCenter.Instance.Unsubscribe<GuestWarningMessage>(this, nameof(GuestWarningMessage));
            base.DisposeManaged();
        }
    }
}
