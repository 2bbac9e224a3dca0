/*
 * Restaurant check-in submitted by a guest; StationId is a Guid and TableId is an optional int,
 * matching the types ParseQrCode fills from a scanned code.
 */
using System;

namespace Bradelin.Api.Models.DataTransfer
{
    public class GuestRestaurantCheckInV2Dto
    {
        public long CheckInId { get; set; }
        public Guid StationId { get; set; }

        public int? TableId { get; set; }
        public int NumberOfGuests { get; set; }

        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string PostAddress { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Notes { get; set; }

        
    }
}
