/*
 * Carries the text of a read QR code to ScannerFinished handlers.
 */
using System;

namespace Bradelin.Mobile.Core.UI.Helpers
{
    public class ScannerFinishedEventArgs : EventArgs
    {
        public string ScannedCode { get; set; }
    }
}
