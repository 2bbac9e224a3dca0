/*
 * Single entry point for reporting an exception to a handler.
 */
using System;

namespace Bradelin.Mobile.Core.Interfaces
{
    public interface IErrorHandler
    {
        void HandleError(Exception ex);
    }
}
