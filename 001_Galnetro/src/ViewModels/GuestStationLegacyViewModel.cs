/*
 * Handles check-in and check-out at a station identified by a Guid and an optional table id, with
 * the server returning a numeric check-in id. CheckInAsync sends the station, the table and the
 * guest fields permitted by the visibility settings. On success it stores the returned id, and the
 * CheckInId setter then enables or disables checkout. StoreCheckInLocal and CheckOutAsync read
 * CheckInId.Value, so both need a check-in id to be set first. Stored warnings are matched to this
 * station by comparing their RegistrationId with StationId.
 */
using System;
using System.Threading.Tasks;
using Galnetro.Api;
using Galnetro.Model;
using Galnetro.Storage;
using GalaSoft.MvvmLight.Ioc;
using Bradelin.Api.Models.DataTransfer;
using Bradelin.Mobile.Core.Services.Common;

namespace Galnetro.ViewModels
{
    public class GuestStationLegacyViewModel : GuestStationViewModel
    {
        public Guid StationId { get; }
        /// <summary>
        /// May be null; the list screen creates this view model with no table, and the value is
        /// passed to the request unchanged.
        /// </summary>
        private readonly int? _tableId;


        private long? _checkInId;

        public long? CheckInId
        {
            get => _checkInId;
            protected set
            {
                SetProperty(ref _checkInId, value);
                // Checkout is enabled for any non-null id, including 0, and disabled only when the
                // id is null.
                CanCheckout = _checkInId != null;
            }
        }
        
        


        public GuestStationLegacyViewModel(Guid stationId, int? tableId, bool showCheckInPopup, GuestStationDto model, GuestRegistrationDetails registrationDetails) : base(showCheckInPopup, model, registrationDetails)
        {
            StationId = stationId;
            _tableId = tableId;
        }

        protected override async Task CheckInAsync()
        {
            // Optional guest fields are included only when their visibility flag is set, otherwise
            // null; station, table and guest count are always sent.
            var checkInData = new GuestRestaurantCheckInV2Dto()
            {
                StationId = StationId,
                TableId = _tableId,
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

            var result = await SimpleIoc.Default.GetInstance<IGuestModuleApiClient>().RestaurantCheckInAsync(checkInData);
            // On failure the server message is shown and CheckInId keeps its previous value.
            if (!result.Success)
            {
                await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowMessage(result.Message, I18n.TranslationResources.Error);
                return;
            }

            CheckInId = result.Data.CheckInId;
        }

        protected override async Task StoreCheckInLocal()
        {
            // CheckInId.Value throws InvalidOperationException when no check-in id is set, so this
            // must run after a successful check-in or restore.
            await Guest1Database.Instance.SetRestaurantCheckInInfoAsync(CheckInId.Value, StationId, Model.Name);
        }

        protected override async Task CheckOutAsync()
        {
            // Needs a non-null CheckInId for the same reason as StoreCheckInLocal; on either
            // outcome CheckInId is left as it is here.
            var resultContract = await SimpleIoc.Default.GetInstance<IGuestModuleApiClient>().RestaurantCheckOutAsync(StationId, CheckInId.Value);
            if (!resultContract.Success)
            {
                await SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowMessage(
                    I18n.TranslationResources.ConnectionLost, I18n.TranslationResources.Error);
            }
        }

        protected override async Task<GuestWarning> GetWarning()
        {
            var warning = await Guest1Database.Instance.GetGuestWarningAsync();
            // A stored warning for a different station is hidden by returning null, and null is
            // also returned when none is stored.
            if (warning != null && warning.RegistrationId != StationId)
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
            // The stored value is assigned unconditionally, so a null from storage clears any
            // current id and disables checkout.
            CheckInId = await Guest1Database.Instance.GetRestaurantCheckInIdAsync();
        }
    }
}
