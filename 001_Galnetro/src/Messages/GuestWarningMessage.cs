/*
 * Message payload that carries one GuestWarning between sender and subscribers.
 */
using Galnetro.Model;

namespace Galnetro.Messages
{
    public class GuestWarningMessage
    {
        public GuestWarning GuestWarning { get; set; }
    }
}
