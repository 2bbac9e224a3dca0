/*
 * Payload the guest registration service broadcasts to show or hide a busy indicator, with
 * optional text.
 */
namespace Galnetro.Services.GuestRegistrationService.Messages
{
    public class GuestRegistrationBusyMessage
    {
        public bool IsBusy;
        public string IsBusyText;

        public GuestRegistrationBusyMessage(bool isBusy, string isBusyText)
        {
            IsBusy = isBusy;
            IsBusyText = isBusyText;
        }
    }
}
