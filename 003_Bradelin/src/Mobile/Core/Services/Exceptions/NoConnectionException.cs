/*
 * Exception whose message is always the localized internet-required text from CoreResources, since
 * Message is overridden and there is no constructor argument.
 */
using Galnetro.Core.i18n;
using System;

namespace Bradelin.Mobile.Core.Services.Exceptions
{
    public class NoConnectionException : Exception
    {
        public override string Message
        {
            get
            {
                return CoreResources.NoConnection_InternetRequired;
            }
        }
    }
}
