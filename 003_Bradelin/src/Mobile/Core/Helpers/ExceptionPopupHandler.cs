using Bradelin.Mobile.Core.Interfaces;
using Bradelin.Mobile.Core.Services.Exceptions;
using System;

namespace Bradelin.Mobile.Core.Helpers
{
    /// <summary>
    /// Global exception handler that passes exceptions on to the <see cref="ExceptionHandler"/>.
    /// </summary>
    public class ExceptionPopupHandler : IErrorHandler
    {
        /// <summary>
        /// Every error is routed to ExceptionHandler.Log with the flag set and no further context.
        /// </summary>
        public void HandleError(Exception ex)
        {
            ExceptionHandler.Log(ex, true, null, null, null);
        }
    }
}
