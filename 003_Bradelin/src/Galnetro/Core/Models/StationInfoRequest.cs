/*
 * Holds one settable string property, Identifier, and has no logic.
 */
namespace Galnetro.Core.Models
{
    public class StationInfoRequest
    {
        public string Identifier { get; set; }
    }
}
