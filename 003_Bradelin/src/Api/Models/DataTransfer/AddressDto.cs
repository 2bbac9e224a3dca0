/*
 * Carries an address as one line of text ready to show.
 */
namespace Bradelin.Api.Models.DataTransfer
{
    public class AddressDto
    {
        public string DisplayText { get; set; }
    }
}
