/*
 * Event delegate signature for scanner completion, passing ScannerFinishedEventArgs to handlers.
 */
namespace Bradelin.Mobile.Core.UI.Helpers
{
    public delegate void ScannerFinishedHandler(object sender, ScannerFinishedEventArgs e);
}
