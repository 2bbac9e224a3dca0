/*
 * Handles a guest's check-in and check-out at a station identified by a string identifier, with
 * the server returning a string check-in identifier. CheckInAsync builds a check-in request from
 * the registration details and sends it through the API client resolved from SimpleIoc. On success
 * it stores the returned identifier, and the CheckInIdentifier setter then turns CanCheckout on or
 * off. StoreCheckInLocal and InitializeFromStorage write and read that identifier in
 * Guest1Database. CheckOutAsync clears both identifiers once the server confirms. GetWarning hides
 * any stored warning whose Hash does not match this station's identifier.
 */
using System;
using System.Threading.Tasks;
using Galnetro.Api;
using Galnetro.Model;
using Galnetro.Storage;
using GalaSoft.MvvmLight.Ioc;
using Bradelin.Api.Models.DataTransfer;
using Galnetro.Core.Models;
using Bradelin.Mobile.Core.Services.Common;

namespace Galnetro.ViewModels
{
    public class GuestStationHashViewModel : GuestStationViewModel
    {
        private string _stationIdentifier;
        private string _checkInIdentifier;
        public string CheckInIdentifier
        {
            get => _checkInIdentifier;
            private set
            {
                SetProperty(ref _checkInIdentifier, value);
                // Any non-empty identifier enables checkout, and null or "" disables it, so
                // clearing the identifier after check-out also turns checkout off.
                CanCheckout = !String.IsNullOrEmpty(_checkInIdentifier);
            }
        }

        /// <summary>
        /// The identifier is assigned through the property so CanCheckout is computed at once;
        /// passing null, as the list screen does, leaves checkout disabled until a check-in
        /// succeeds or storage supplies a value.
        /// </summary>
        public GuestStationHashViewModel(string stationIdentifier, string checkInIdentifier, bool showCheckInPopup, GuestStationDto model, GuestRegistrationDetails registrationDetails) : base(showCheckInPopup, model, registrationDetails)
        {
            _stationIdentifier = stationIdentifier;
            CheckInIdentifier = checkInIdentifier;
        }

        protected override async Task CheckInAsync()
        {
            // Each optional guest field is sent only when its visibility flag in
            // Guest1StationSettingsViewModel is set, otherwise it goes as null; NumberOfGuests is
            // always sent.
            var checkInData = new GuestRestaurantCheckInV3Dto()
            {
                qrCodeIdentifier = _stationIdentifier,
                NumberOfGuests = GuestRegistrationDetails.NumberOfGuests,
                Email = Guest1StationSettingsViewModel.IsEmailVisible
                    ? GuestRegistrationDetails.GuestEmail
                    : null,
                Firstname = Guest1StationSettingsViewModel.IsFirstnameVisible
                    ? GuestRegistrationDetails.GuestName
                    : null,
                Lastname = Guest1StationSettingsViewModel.IsLastnameVisible
                    ? GuestRegistrationDetails.GuestLastName
                    : null,
                Phone = Guest1StationSettingsViewModel.IsPhoneNumberVisible
                    ? GuestRegistrationDetails.GuestPhone
                    : null,
                PostAddress = Guest1StationSettingsViewModel.IsPostAddressVisible
                    ? GuestRegistrationDetails.GuestAddress
                    : null,

                Notes = Guest1StationSettingsViewModel.IsNotesVisible
                    ? GuestRegistrationDetails.GuestNotes
                    : null,
            };

            var result = await SimpleIoc.Default.GetInstance<IGuestModuleApiClient>().RestaurantCheckInWithHashAsync(checkInData);
            // On failure the server's message is shown and CheckInIdentifier is left untouched, so
            // CanCheckout keeps its previous value.
            if (!result.Success)
            {
                await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowMessage(result.Message, I18n.TranslationResources.Error);
                return;
            }

            CheckInIdentifier = result.Data.CheckInId;
        }

        protected override async Task StoreCheckInLocal()
        {
            // Persists whatever identifiers are current when called, so it depends on a successful
            // CheckInAsync having set _checkInIdentifier first.
            await Guest1Database.Instance.SetRestaurantCheckInInfoAsync(_checkInIdentifier, _stationIdentifier, this.Model.Name);
        }

        protected override async Task CheckOutAsync()
        {
            var resultContract = await SimpleIoc.Default.GetInstance<IGuestModuleApiClient>().RestaurantCheckOutWithHashAsync(_checkInIdentifier);
            if (!resultContract.Success)
            {
                // A failed check-out shows a generic connection-lost message instead of the
                // server's text, and both identifiers are kept so the check-out can be tried
                // again.
                await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowMessage(
                    I18n.TranslationResources.ConnectionLost, I18n.TranslationResources.Error);
                return;
            }

            // Clearing the identifier through the property disables CanCheckout; the station
            // identifier is cleared too, so later warning lookups compare against null.
            CheckInIdentifier = null;
            _stationIdentifier = null;
        }

        protected override async Task<GuestWarning> GetWarning()
        {
            var warning = await Guest1Database.Instance.GetGuestWarningAsync();
            // A warning stored for another station is hidden, e.g. Hash "abc" against station
            // "xyz" returns null; with no stored warning, null is returned as well.
            if (warning != null && warning.Hash != _stationIdentifier)
            {
                return null;
            }

            return warning;
        }

        protected override async Task SaveWarning(GuestWarning guestWarning)
        {
            await Guest1Database.Instance.SaveGuestWarningAsync(guestWarning);
        }

        protected override async Task InitializeFromStorage()
        {
            var hash = await Guest1Database.Instance.GetRestaurantCheckInHashIdAsync();
            // Only a non-empty stored value replaces the identifier, so an empty store keeps the
            // one given to the constructor.
            if (!String.IsNullOrEmpty(hash))
            {
                CheckInIdentifier = hash;
            }
        }
    }
}
