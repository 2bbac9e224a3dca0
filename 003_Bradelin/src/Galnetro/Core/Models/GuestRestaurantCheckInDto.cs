/*
 * Carries a check-in id as a long, where the other check-in types use a string.
 */
namespace Galnetro.Core.Models
{
    public class GuestRestaurantCheckInDto
    {
        public long CheckInId { get; set; }
    }
}
