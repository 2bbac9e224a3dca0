/*
 * Event delegate signature for the scanner disappearing, with plain EventArgs.
 */
using System;

namespace Bradelin.Mobile.Core.UI.Helpers
{
    public delegate void ScannerDisappearingHandler(object sender, EventArgs e);
}
