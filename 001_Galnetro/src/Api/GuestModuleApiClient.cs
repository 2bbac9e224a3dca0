/*
 * Wraps the guest station, check-in and check-out endpoints behind an interface, each method
 * sending one request to a route relative to the base address. Stations are looked up by id or by
 * a QR code hash, and check-in and check-out each have an id-based and a hash-based form. Each
 * task from the base class is returned unchanged, and nothing is stored here beyond the
 * constructor arguments.
 */
using System;
using System.Threading.Tasks;
using Galnetro.Core.Models;
using Galnetro.Model;
using Bradelin.Api.Models.DataTransfer;
using Bradelin.Mobile.Core.Api;
using Bradelin.Mobile.Core.Api.Contracts.Base;

namespace Galnetro.Api
{
    public class GuestModuleApiClient : ApiClientBase, IGuestModuleApiClient
    {
        /// <summary>
        /// The vendor key, token and optional URL go straight to the base, and a null apiUrl is
        /// passed on as is.
        /// </summary>
        public GuestModuleApiClient(Guid vendorApiKey, string accessToken, Uri apiUrl = null)
            : base(vendorApiKey, accessToken, apiUrl)
        {
        }

        public Task<GetResultContract<GuestStationDto>> GetStationAsync(Guid stationId)
        {
            // The station id is formatted into the route, and the cast gives the null argument a
            // string type.
            return ExecuteGetActionAsync<GuestStationDto>($"api/Guest/Stations/{stationId}", (string)null);
        }

        public Task<PostResultContract<GuestStationDto>> GetStationByHashAsync(string qrCodeHash)
        {
            // The scanned hash goes in the request body as Identifier, not in the route.
            return ExecutePostWithResultActionAsync<GuestStationDto>("api/Guest/v2/Station/DecodeHash",
                new StationInfoRequest { Identifier = qrCodeHash });
        }

        public Task<PostResultContract<GuestRestaurantCheckInDto>> RestaurantCheckInAsync(
            GuestRestaurantCheckInV2Dto checkinData)
        {
            // checkinData is read to build the route before anything is sent, so a null argument
            // throws here.
            return ExecutePostWithResultActionAsync<GuestRestaurantCheckInDto>(
                $"api/Guest/v2/Station/{checkinData.StationId}/CheckIn", checkinData);
        }

        public Task<PostResultContract<CheckInReponseV2Dto>> RestaurantCheckInWithHashAsync(
            GuestRestaurantCheckInV3Dto checkinData)
        {
            return ExecutePostWithResultActionAsync<CheckInReponseV2Dto>(
                $"api/Guest/v2/Station/CheckIn", checkinData);
        }

        public Task<ResultContract> RestaurantCheckOutAsync(Guid stationId, long checkInId)
        {
            return ExecutePostActionAsync<ResultContract>(
                $"api/Guest/v2/Station/{stationId}/CheckIn/{checkInId}/CheckOut", null);
        }

        public Task<ResultContract> RestaurantCheckOutWithHashAsync(string identifier)
        {
            // The identifier string goes in the request body as CheckInId.
            return ExecutePostActionAsync<ResultContract>(
                $"api/Guest/v2/Station/CheckOut", new CheckOutRequestDto() { CheckInId = identifier });
        }
    }

    public interface IGuestModuleApiClient
    {
        Task<GetResultContract<GuestStationDto>> GetStationAsync(Guid stationId);

        Task<PostResultContract<GuestStationDto>> GetStationByHashAsync(string qrCodeHash);

        Task<PostResultContract<GuestRestaurantCheckInDto>> RestaurantCheckInAsync(GuestRestaurantCheckInV2Dto checkinData);

        Task<PostResultContract<CheckInReponseV2Dto>> RestaurantCheckInWithHashAsync(GuestRestaurantCheckInV3Dto checkinData);

        Task<ResultContract> RestaurantCheckOutAsync(Guid stationId, long checkInId);

        Task<ResultContract> RestaurantCheckOutWithHashAsync(string identifier);
    }
}
