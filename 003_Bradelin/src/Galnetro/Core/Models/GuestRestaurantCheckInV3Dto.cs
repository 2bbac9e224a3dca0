/*
 * One check-in's data sent together: a QR code identifier, the number of guests, the guest's
 * contact details and postal address, and notes.
 */
namespace Galnetro.Core.Models
{
    public class GuestRestaurantCheckInV3Dto
    {
        public string qrCodeIdentifier { get; set; }

        public int NumberOfGuests { get; set; }

        public string Email { get; set; }

        public string Firstname { get; set; }

        public string Lastname { get; set; }

        public string Phone { get; set; }

        public string PostAddress { get; set; }

        public string Notes { get; set; }
    }
}
