/*
 * Request body carrying one check-in id as a string.
 */
namespace Galnetro.Core.Models
{
    public class CheckOutRequestDto
    {
        public string CheckInId { get; set; }
    }
}
