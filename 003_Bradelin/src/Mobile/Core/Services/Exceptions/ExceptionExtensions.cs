using System;

namespace Bradelin.Mobile.Core.Services.Exceptions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Logs the exception through the ExceptionHandler, without an alert.
        /// </summary>
        public static void Log(this Exception ex)
        {
            ExceptionHandler.Log(ex);
        }
    }
}
