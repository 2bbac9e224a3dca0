/*
 * Public description of a station as a guest sees it: location, address, logo, currency, station
 * type, time zone, four URLs, business hours, the per-station guest form settings and the vendor
 * name.
 */
using System;
using System.Collections.Generic;
using Bradelin.Common.Enums;

namespace Bradelin.Api.Models.DataTransfer
{
    public class GuestStationDto
    {
        public Guid RegistrationId { get; set; }

        public string Name { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public AddressDto Address { get; set; }

        public string LogoUrl { get; set; }

        public bool IsActive { get; set; }

        public string Currency { get; set; }

        public EnStationType StationTypeId { get; set; }

        public string TimeZone { get; set; }

        public string Url1 { get; set; }

        public string Url2 { get; set; }

        public string Url3 { get; set; }

        public string Url4 { get; set; }

        public bool PersonalDataOnGuestRegistrationRequired { get; set; }

        /// <summary>
        /// Starts as an empty list, so readers can enumerate it without a null check when nothing
        /// is assigned.
        /// </summary>
        public List<StationBusinessHourDto> StationBusinessHours { get; set; } = new List<StationBusinessHourDto>();

        public Guest1StationSettingDto Guest1StationSettings { get; set; }

        public string VendorName { get; set; }
    }
}
