/*
 * Response type holding one check-in id as a string.
 */
namespace Galnetro.Core.Models
{
    public class CheckInReponseV2Dto
    {
        public string CheckInId { get; set; }
    }
}
