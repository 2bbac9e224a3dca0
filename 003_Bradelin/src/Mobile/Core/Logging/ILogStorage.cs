using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bradelin.Mobile.Core.Logging
{
    /// <summary>
    /// Handles saving log messages.
    /// </summary>
    public interface ILogStorage
    {
        Task<IEnumerable<ILogStorageItem>> GetLogsFromStorage();

        /// <summary>
        /// Saves a new log item to the underlying storage.
        /// </summary>
        /// <param name="item">Log item.</param>
        Task WriteLogToStorageAsync( ILogStorageItem item );

        /// <summary>
        /// Deletes log files older than a specific datetime.
        /// </summary>
        /// <param name="olderThan">Date to delete older log files.</param>
        Task CleanUpStorageAsync( DateTime olderThan );

        /// <summary>
        /// Deletes all existing logs.
        /// </summary>
        Task ClearStorageAsync();
    }
}
