/*
 * Exception that carries only a message supplied by the caller, passed straight to the base
 * Exception.
 */
using System;

namespace Bradelin.Mobile.Core.Services.Exceptions
{
    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message) { }
    }
}
