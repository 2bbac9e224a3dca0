/*
 * Event signatures raised around authentication mode changes and successful authentication.
 */
using System;

namespace Bradelin.Mobile.Core.Api
{
    public delegate void AuthenticationModeChanged(object sender, EventArgs e);
    public delegate void AuthenticationSucceeded(object sender, EventArgs e);
}
