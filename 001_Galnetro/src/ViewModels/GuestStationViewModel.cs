/*
 * Abstract base for a station page where a guest registers, checks in or checks out. The
 * constructor builds the settings and registration view models, fills the sorted business-hours
 * list and registers the commands. InitializeAsync later restores state through the subclass,
 * loads the check-out warning and clears IsInitBusy. Subclasses supply the server calls and
 * persistence through the abstract hooks. The check-in command validates the required fields,
 * calls CheckInAsync and treats CanCheckout turning true as success, before clearing the old local
 * check-in and storing the new one. CanCheckout also gates the check-out command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Ioc;
using Galnetro.I18n;
using Galnetro.Model;
using Galnetro.Storage;
using Galnetro.Views;
using Bradelin.Api.Models.DataTransfer;
using Bradelin.Mobile.Core;
using Bradelin.Mobile.Core.Services.Common;
using Bradelin.Mobile.Core.Services.Exceptions;
using Bradelin.Mobile.Core.ViewModels;
using Xamarin.Forms;

namespace Galnetro.ViewModels
{
    /// <summary>
    /// Base ViewModel for Galnetro stations
    /// </summary>
    public abstract class GuestStationViewModel : ViewModelBase<GuestStationDto>
    {
        #region Fields
        private Stream _pdfDocumentStream;
        private bool _showCheckInPopup;
        private int _openHoursHeight;
        private bool _isInitBusy;
        private string _guestWarningText;
        private bool _hasGuestWarning;
        private bool _isDsgvoConfirmed;
        private bool _canCheckout;

        /// <summary>
        /// The check-in command sets CanCheckout to false before calling this and counts the
        /// check-in as done only if CanCheckout is true afterwards.
        /// </summary>
        protected abstract Task CheckInAsync();

        /// <summary>
        /// Called right after Guest1Database.ClearRestaurantCheckIn, so it writes into emptied
        /// check-in keys.
        /// </summary>
        protected abstract Task StoreCheckInLocal();

        protected abstract Task CheckOutAsync();

        /// <summary>
        /// A null result means there is no warning. LoadGuestWarningAsync then shows the OK text.
        /// </summary>
        protected abstract Task<GuestWarning> GetWarning();

        /// <summary>
        /// Receives the loaded warning with IsNew set to false after it was displayed.
        /// </summary>
        protected abstract Task SaveWarning(GuestWarning guestWarning);

        /// <summary>
        /// Runs first in InitializeAsync, before the warning is loaded.
        /// </summary>
        protected abstract Task InitializeFromStorage();
        #endregion

        #region Properties

        /// <summary>
        /// Latitude Geo position
        /// </summary>
        public double Latitude => Model.Latitude ?? 0;

        /// <summary>
        /// Longitude Geo position
        /// </summary>
        public double Longitude => Model.Longitude ?? 0;

        /// <summary>
        /// Point by latitude and longitude coordiante
        /// </summary>
        public Point GeoPosition { get; }

        /// <summary>
        /// Returns if map visible
        /// </summary>
        public bool IsMapVisible => Model.Latitude.HasValue && Model.Longitude.HasValue;

        /// <summary>
        /// Returns if guest must enter personal data
        /// </summary>
        public bool PersonalDataOnGuestRegistrationRequired => Model.PersonalDataOnGuestRegistrationRequired;

        /// <summary>
        /// Station settings view model
        /// </summary>
        public Guest1StationSettingsViewModel Guest1StationSettingsViewModel { get; set; }

        /// <summary>
        /// Guest registration details
        /// </summary>
        public GuestRegistrationDetailsViewModel GuestRegistrationDetails { get; set; }

        /// <summary>
        /// Should show check in popup
        /// </summary>
        public bool ShowCheckInPopup
        {
            get => _showCheckInPopup;
            set => SetProperty(ref _showCheckInPopup, value, nameof(ShowCheckInPopup));
        }

        /// <summary>
        /// Pdf stream of speisekarte
        /// </summary>
        public Stream PdfDocumentStream
        {
            get => _pdfDocumentStream;
            set => SetProperty(ref _pdfDocumentStream, value);
        }

        /// <summary>
        /// Height of business hours control
        /// </summary>
        public int OpenHoursHeight
        {
            get => _openHoursHeight;
            set => SetProperty(ref _openHoursHeight, value);
        }

        /// <summary>
        /// Is init busy
        /// </summary>
        public bool IsInitBusy
        {
            get => _isInitBusy; set => SetProperty(ref _isInitBusy, value);
        }

        /// <summary>
        /// CheckOut warning text
        /// </summary>
        public string GuestWarningText
        {
            get => _guestWarningText;
            // Set only by LoadGuestWarningAsync.
            private set => SetProperty(ref _guestWarningText, value);
        }

        /// <summary>
        /// CheckOut warning indicator
        /// </summary>
        public bool HasGuestWarning
        {
            get => _hasGuestWarning;
            // Set only by LoadGuestWarningAsync, together with GuestWarningText.
            private set => SetProperty(ref _hasGuestWarning, value);
        }

        /// <summary>
        /// Dsgvo confirmed
        /// </summary>
        public bool IsDsgvoConfirmed
        {
            get => _isDsgvoConfirmed;
            set => SetProperty(ref _isDsgvoConfirmed, value);
        }

        /// <summary>
        /// Can checkout
        /// </summary>
        public bool CanCheckout
        {
            get => _canCheckout;
            set => SetProperty(ref _canCheckout, value);
        }

        /// <summary>
        /// Dsgvo text
        /// </summary>
        public string DsgvoConfirmText => string.Format(TranslationResources.ConfirmDsgvo, Model.Name, Model.VendorName);

        /// <summary>
        /// Business hours collection
        /// </summary>
        public ObservableCollection<BusinessHour> BusinessHours { get; }

        /// <summary>
        /// Check in command
        /// </summary>
        public ICommand RestaurantCheckInCommand { get; }

        /// <summary>
        /// Check out command
        /// </summary>
        public ICommand RestaurantCheckOutCommand { get; }

        /// <summary>
        /// Open menu command
        /// </summary>
        public ICommand OpenMenuCommand { get; }

        /// <summary>
        /// Increment number of guests
        /// </summary>
        public ICommand IncrementNumberOfGuests { get; }

        /// <summary>
        /// Decrement number of guests
        /// </summary>
        public ICommand DecrementNumberOfGuests { get; }

        /// <summary>
        /// Menu defined as station type Translation
        /// </summary>
        public string Menu => StationTypeTranslationHelper.GetStationTypeTranslation("Menu", Model.StationTypeId);

        /// <summary>
        /// Menu icon defined as station type Translation
        /// </summary>
        public string MenuIcon => StationTypeTranslationHelper.GetStationTypeTranslation("MenuIcon", Model.StationTypeId);
        #endregion

        #region Constructors
        protected GuestStationViewModel(bool showCheckInPopup, GuestStationDto model, GuestRegistrationDetails registrationDetails)
            : base(model)
        {
            BusinessHours = new ObservableCollection<BusinessHour>();
            // Stays true until InitializeAsync has restored storage and loaded the warning.
            IsInitBusy = true;
            Guest1StationSettingsViewModel = new Guest1StationSettingsViewModel(model.Guest1StationSettings);
            // A null argument is replaced by an empty details object, so the form and the
            // validation below always have an instance to read.
            GuestRegistrationDetails = new GuestRegistrationDetailsViewModel(registrationDetails ?? new GuestRegistrationDetails());

            ShowCheckInPopup = showCheckInPopup;

            // When either coordinate is missing, GeoPosition keeps its default value. This is the
            // same condition IsMapVisible uses.
            if (model.Latitude.HasValue && model.Longitude.HasValue)
            {
                GeoPosition = new Point(model.Latitude.Value, model.Longitude.Value);
            }

            // Reads Model, so it has to run after base(model) has set it.
            FormatBusinessHours();

            RestaurantCheckInCommand = RegisterAsyncCommand(ExecuteRestaurantCheckInCommand, CanExecuteRestaurantCheckInCommand);
            RestaurantCheckOutCommand = RegisterAsyncCommand(ExecuteRestaurantCheckOutCommand, CanExecuteRestaurantCheckOutCommand);
            OpenMenuCommand = RegisterAsyncCommand(ExecuteOpenMenuCommand, CanExecuteOpenMenuCommand);
            IncrementNumberOfGuests = RegisterCommand(ExecuteIncrementNumberOfGuests, () => true);
            // Decrement is enabled only above one guest, matching the guard in
            // ExecuteDecrementNumberOfGuests.
            DecrementNumberOfGuests = RegisterCommand(ExecuteDecrementNumberOfGuests, () => GuestRegistrationDetails.NumberOfGuests > 1);
        }

        /// <summary>
        /// Format business hours
        /// </summary>
        private void FormatBusinessHours()
        {
            // Cleared so that a rebuild does not append to earlier rows.
            BusinessHours.Clear();

            var businessHours = new List<BusinessHour>();
            string lastDay = null;
            var culture = CultureInfo.CurrentCulture;
            // DayOfWeek ordering puts Sunday (0) first. The loop at the end moves it to the back.
            foreach (var stationBusinessHour in Model.StationBusinessHours.OrderBy(p => p.Day))
            {
                var dayString = string.Empty;

                // Only the first entry of each day, in this input order, gets the day name. Later
                // slots of the same day get an empty DayString, so a day shows its name once.
                if (string.IsNullOrEmpty(lastDay) || !lastDay.Equals(stationBusinessHour.Day.ToString()))
                {
                    dayString = culture.DateTimeFormat.GetDayName(stationBusinessHour.Day);
                }

                // The From time is turned into a sortable number: "09:00" becomes 900 and "17:30"
                // becomes 1730. Text that does not parse becomes 0 and sorts first within its day.
                if (!int.TryParse(stationBusinessHour.From.Replace(":", ""), out var openHour))
                {
                    openHour = 0;
                }

                // Closed days show the translated Closed text instead of a time range.
                var openString = stationBusinessHour.IsOpen ? stationBusinessHour.From + " - " + stationBusinessHour.To : TranslationResources.Closed;

                var businessHour = new BusinessHour
                {
                    Day = stationBusinessHour.Day,
                    DayString = dayString,
                    OpenHour = openHour,
                    OpenHourString = openString,
                    IsClosed = !stationBusinessHour.IsOpen,
                    IsToday = stationBusinessHour.Day == DateTime.Today.DayOfWeek
                };

                businessHours.Add(businessHour);

                lastDay = stationBusinessHour.Day.ToString();
            }

            // Walks DayOfWeek values 0 to 6 and orders each day's slots by OpenHour. For example,
            // Monday 1730 comes after Monday 900.
            for (var i = 0; i <= 6; i++)
            {
                foreach (var hour in businessHours.Where(p => (int)p.Day == i).OrderBy(p => p.OpenHour))
                {
                    BusinessHours.Add(hour);
                }
            }

            //Move Sunday to end of list
            foreach (var sundayHour in BusinessHours.Where(p => p.Day == DayOfWeek.Sunday).ToList())
            {
                // Iterates the ToList snapshot, so the collection can be changed inside the loop.
                // Inserting at Count appends, so the Sunday entries keep their order at the end.
                BusinessHours.Remove(sundayHour);
                BusinessHours.Insert(BusinessHours.Count, sundayHour);
            }

            // 22 units per row plus 5. Seven rows give 7 × 22 + 5 = 159.
            OpenHoursHeight = BusinessHours.Count * 22 + 5;
        }

        /// <summary>
        /// Can execute RestaurantCheckInCommand
        /// </summary>
        private bool CanExecuteRestaurantCheckInCommand()
        {
            // Check-in needs at least one guest and a confirmed privacy consent.
            return GuestRegistrationDetails.NumberOfGuests > 0 && IsDsgvoConfirmed;
        }

        /// <summary>
        /// Execute RestaurantCheckInCommand
        /// </summary>
        private async Task ExecuteRestaurantCheckInCommand()
        {
            IsBusy = true;
            try
            {
                // Each missing required field throws ArgumentNullException. The catch below turns
                // any of them into one generic message. The empty value passed in is only used as
                // the parameter name, so the exception itself carries no field information.
                if (Guest1StationSettingsViewModel.IsEmailRequired && string.IsNullOrEmpty(GuestRegistrationDetails.GuestEmail))
                {
                    throw new ArgumentNullException(GuestRegistrationDetails.GuestEmail);
                }

                if (Guest1StationSettingsViewModel.IsFirstnameRequired && string.IsNullOrEmpty(GuestRegistrationDetails.GuestName))
                {
                    throw new ArgumentNullException(GuestRegistrationDetails.GuestName);
                }

                if (Guest1StationSettingsViewModel.IsLastnameRequired && string.IsNullOrEmpty(GuestRegistrationDetails.GuestLastName))
                {
                    throw new ArgumentNullException(GuestRegistrationDetails.GuestLastName);
                }

                if (Guest1StationSettingsViewModel.IsEmailRequired && string.IsNullOrEmpty(GuestRegistrationDetails.GuestEmail))
                {
                    throw new ArgumentNullException(GuestRegistrationDetails.GuestEmail);
                }
                if (Guest1StationSettingsViewModel.IsPhoneNumberRequired && string.IsNullOrEmpty(GuestRegistrationDetails.GuestPhone))
                {
                    throw new ArgumentNullException(GuestRegistrationDetails.GuestPhone);
                }

                if (Guest1StationSettingsViewModel.IsPostAddressRequired && string.IsNullOrEmpty(GuestRegistrationDetails.GuestAddress))
                {
                    throw new ArgumentNullException(GuestRegistrationDetails.GuestAddress);
                }

                // Notes count as required only when they are visible, flagged as required and
                // there is more than one guest.
                if (Guest1StationSettingsViewModel.IsNotesVisible && Guest1StationSettingsViewModel.IsNotesRequired
                                                                  && GuestRegistrationDetails.NumberOfGuests > 1 && string.IsNullOrEmpty(GuestRegistrationDetails.GuestNotes))
                {
                    throw new ArgumentNullException(GuestRegistrationDetails.GuestNotes);
                }

                // The previous state is kept so that a refused check-in can restore it below.
                var wasCheckedIn = CanCheckout;
                CanCheckout = false;
                await CheckInAsync();

                // A refused check-in (CheckInAsync showed why) sets no check-in id: keep the form and the stored check-in
                if (!CanCheckout)
                {
                    CanCheckout = wasCheckedIn;
                    return;
                }

                //Store registration details
                GuestRegistrationDetails.StoreRegistrationDetails.Execute(null);

                // The popup is hidden only after a check-in succeeded. A refused or invalid
                // attempt leaves it open.
                ShowCheckInPopup = false;

                //Clear previous check in
                Guest1Database.Instance.ClearRestaurantCheckIn();

                //Store check in
                await StoreCheckInLocal();

                // The confirmation is shown only after the new check-in was stored locally.
                await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowMessage(string.Format(TranslationResources.RestaurantCheckInConfirmationText, Model.Name), TranslationResources.CheckIn);
            }
            catch (ArgumentNullException)
            {
                // Only missing-field errors are handled here. Other exceptions, for example from
                // CheckInAsync or StoreCheckInLocal, leave the method after finally resets IsBusy.
                await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowMessage(TranslationResources.RequiredValueMissing, Core.i18n.CoreResources.InfoTitle);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Can execute RestaurantCheckOutCommand
        /// </summary>
        private bool CanExecuteRestaurantCheckOutCommand(object obj)
        {
            // Always enabled. The real guard is the CanCheckout check at the start of the
            // executor.
            return true;
        }

        /// <summary>
        /// Execute RestaurantCheckOutCommand
        /// </summary>
        private async Task ExecuteRestaurantCheckOutCommand(object obj)
        {
            if (!CanCheckout)
            {
                return;
            }

            IsBusy = true;
            try
            {
                // If this throws, the stored check-in is not cleared and no navigation happens.
                // finally still resets IsBusy.
                await CheckOutAsync();

                //Clear storage
                Guest1Database.Instance.ClearRestaurantCheckIn();

                await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowMessage(string.Format(TranslationResources.RestaurantCheckOutConfirmationText, Model.Name), TranslationResources.CheckOut);
                // Runs after the confirmation dialog is awaited, then leaves the station page.
                await Application.Current.MainPage.Navigation.PopAsync(true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Can execute OpenMenuCommand
        /// </summary>
        private bool CanExecuteOpenMenuCommand(object obj)
        {
            // Enabled only when the station has a menu URL.
            return !string.IsNullOrEmpty(Model.Url1);
        }

        /// <summary>
        /// Execute OpenMenuCommand
        /// </summary>
        private async Task ExecuteOpenMenuCommand(object obj)
        {
            IsBusy = true;
            try
            {
                using var client = new WebClient();
                // Downloads the whole PDF into memory before navigating.
                var downloadedData = await client.DownloadDataTaskAsync(new Uri(Model.Url1));
                // Assigned before the push, so StationMenuPage, which is bound to this view model,
                // finds the stream on arrival.
                PdfDocumentStream = new MemoryStream(downloadedData);

                // Navigate to Pdf-viewer page
                await Application.Current.MainPage.Navigation.PushAsync(new StationMenuPage { BindingContext = this });
            }
            catch (Exception ex)
            {
                // Download or navigation errors are logged. The page is not opened and the user
                // gets no message here.
                ExceptionHandler.Log(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Execute Increment number of guests
        /// </summary>
        private void ExecuteIncrementNumberOfGuests()
        {
            GuestRegistrationDetails.NumberOfGuests++;
            // Notes become required once there are two or more guests. For example, going from 1
            // to 2 sets IsNotesRequired to true.
            Guest1StationSettingsViewModel.IsNotesRequired = GuestRegistrationDetails.NumberOfGuests > 1;
            OnPropertyChanged(nameof(IncrementNumberOfGuests));
            OnPropertyChanged(nameof(DecrementNumberOfGuests));
        }

        /// <summary>
        /// Execute Decrement number of guests
        /// </summary>
        private void ExecuteDecrementNumberOfGuests()
        {
            // Guards the lower bound even when the command is invoked without its CanExecute
            // check.
            if (GuestRegistrationDetails.NumberOfGuests == 1)
            {
                return;
            }

            GuestRegistrationDetails.NumberOfGuests--;
            // Going back to one guest clears the notes requirement again.
            Guest1StationSettingsViewModel.IsNotesRequired = GuestRegistrationDetails.NumberOfGuests > 1;
            OnPropertyChanged(nameof(IncrementNumberOfGuests));
            OnPropertyChanged(nameof(DecrementNumberOfGuests));
        }

        /// <summary>
        /// Load check out warning if present
        /// </summary>
        private async Task LoadGuestWarningAsync()
        {
            var guestWarning = await GetWarning();

            // With no stored warning, the page shows the all-clear text and the flag is false.
            if (guestWarning == null)
            {
                HasGuestWarning = false;
                GuestWarningText = TranslationResources.CovidOkText;
                return;
            }

            HasGuestWarning = true;
            // Start and end are formatted with the "g" pattern, short date plus short time in the
            // current culture.
            GuestWarningText = string.Format(TranslationResources.CovidWarningText, guestWarning.StationName, $"{guestWarning.WarningStart:g}", $"{guestWarning.WarningEnd:g}");

            // Marks the warning as seen and persists it through the subclass, so each display
            // writes to storage again.
            guestWarning.IsNew = false;
            await SaveWarning(guestWarning);
        }
        #endregion

        #region Other
        /// <summary>
        /// Initialize base station details
        /// </summary>
        public async override Task InitializeAsync()
        {
            // Storage is restored before the warning is loaded. IsInitBusy is cleared only after
            // both finish and before the base initialization runs.
            await InitializeFromStorage();

            await LoadGuestWarningAsync();

            IsInitBusy = false;

            await base.InitializeAsync();
        }
        #endregion
    }
}
