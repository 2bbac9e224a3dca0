/*
 * Pairs a Helpers.Environment value with an HTTP API address, both plainly settable.
 */
using Bradelin.Mobile.Core.Helpers;
using System;

namespace Bradelin.Mobile.Core.Messages
{
    public class SetEnvironmentMessage
    {
        public Helpers.Environment Environment { get; set; }

        public Uri HttpApiAddress { get; set; }
    }
}
