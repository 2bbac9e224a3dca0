/*
 * Event delegate signature for a scanner abort, carrying plain EventArgs.
 */
using System;

namespace Bradelin.Mobile.Core.UI.Helpers
{
    public delegate void ScannerAbortedHandler(object sender, EventArgs e);
}
