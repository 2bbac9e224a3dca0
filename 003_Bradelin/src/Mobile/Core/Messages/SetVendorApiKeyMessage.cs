/*
 * Wraps a vendor API key Guid, set by the constructor and left publicly settable.
 */
using System;

namespace Bradelin.Mobile.Core.Messages
{
    public class SetVendorApiKeyMessage
    {
        public Guid VendorApiKey { get; set; }

        public SetVendorApiKeyMessage(Guid vendorApiKey)
        {
            VendorApiKey = vendorApiKey;
        }
    }
}
