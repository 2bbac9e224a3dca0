using Bradelin.Mobile.Core.Helpers;
using Bradelin.Mobile.Core.Interfaces;
using Bradelin.Mobile.Core.Services.Exceptions;
using System;
using System.Threading.Tasks;

namespace Bradelin.Mobile.Core.Extensions
{
    public static class TaskUtilities
    {
        public static async Task<T> WithTimeout<T>(this Task<T> task, int timeoutInMilliseconds)
        {
            // After a timeout the original task keeps running; it is not cancelled.
            var firstCompleted = await Task.WhenAny(task, Task.Delay(timeoutInMilliseconds)).ConfigureAwait(false);
            // Task.Delay is a plain Task, so only the original task matches Task<T>. On timeout
            // callers get default(T), the same value a task returning default would give. A
            // faulted task rethrows through Result as AggregateException.
            return firstCompleted is Task<T> ? task.Result : default(T);
        }

        public static Task<T> WithTimeout<T>(this Task<T> task, TimeSpan timeout)
        {
            // Fractional milliseconds are truncated by the cast.
            return task.WithTimeout((int)timeout.TotalMilliseconds);
        }

        /// <summary>
        /// Task extention to asynchronously fire and forget a <see cref="Task"/>
        /// </summary>
        /// <param name="task">The asynchronous task to fire and forget</param>
        /// <param name="handler">The <see cref="IErrorHandler"/> to handle any <see cref="Exception"/></param>
        public static async void FireAndForgetSafeAsync(this Task task, IErrorHandler handler = null)
        {
            try
            {
                // The method is async void, so callers cannot await it; exceptions must be caught
                // here or they would reach the synchronization context.
                await task;
            }
            catch (Exception ex)
            {
                // With no handler supplied, errors go to ExceptionPopupHandler.
                if (handler == null)
                    handler = new ExceptionPopupHandler();

                handler?.HandleError(ex);
            }
        }

        /// <summary>
        /// Task extention to asynchronously fire and forget a <see cref="Task"/>
        /// </summary>
        /// <param name="task">The asynchronous task to fire and forget</param>
        /// <param name="returnToCallingContext">Return to original context?</param>
        /// <param name="handler">The <see cref="IErrorHandler"/> to handle any <see cref="Exception"/></param>
        public static async void FireAndForgetSafeAsync(this Task task, bool returnToCallingContext, IErrorHandler handler = null)
        {
            try
            {
                // With false, the catch block may run on a pool thread, so the handler must not
                // depend on the UI thread.
                await task.ConfigureAwait(returnToCallingContext);
            }
            catch (Exception ex)
            {
                if (handler == null)
                    handler = new ExceptionPopupHandler();

                handler?.HandleError(ex);
            }
        }
    }
}
