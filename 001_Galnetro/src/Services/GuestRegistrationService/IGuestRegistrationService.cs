/*
 * QR-code check-in plus a navigation queue whose pages can be queued, checked for, dequeued or
 * navigated to.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Galnetro.Services.GuestRegistrationService
{
    public interface IGuestRegistrationService
    {
        Task CheckInAsync(string qrCode, Page targetPage);

        void QueueNavigation(Page targetPage);

        Task TryDequeueNavigation();

        Task NavigateToCheckInAsync(Page targetPage);

        bool HasQueuedItems();
    }
}
