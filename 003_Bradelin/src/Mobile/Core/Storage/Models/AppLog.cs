/*
 * Database row for the AppLogs table: an AppLogEntry plus a string primary key taken from a new
 * Guid in hyphenated form.
 */
using SQLite;
using Bradelin.Mobile.Core.Logging;
using Bradelin.Mobile.Core.Logging.Enums;
using Bradelin.Mobile.Core.Logging.Models;
using System;

namespace Bradelin.Mobile.Core.Storage.Models
{
    [Table("AppLogs")]
    public class AppLog : AppLogEntry, IEntity
    {
        [PrimaryKey]
        public string Id { get; set; }

        public AppLog() : this(EnAppLogLevel.None, string.Empty, EnLogSource.System)
        {
            Id = Guid.NewGuid().ToString("D");
        }

        public AppLog(EnAppLogLevel logLevel, string message, EnLogSource loggedBy) : base(logLevel, message, loggedBy)
        {
            Id = Guid.NewGuid().ToString("D");
        }

        /// <summary>
        /// Copies a stored log item. CreatedOn and CustomData are assigned after the base
        /// constructor runs, and the copy gets a fresh Id.
        /// </summary>
        public AppLog(ILogStorageItem appLogEntry) : base(appLogEntry.LogLevel, appLogEntry.Message, appLogEntry.LoggedBy)
        {
            this.Id = Guid.NewGuid().ToString("D");
            this.CreatedOn = appLogEntry.CreatedOn;
            this.CustomData = appLogEntry.CustomData;
        }
    }
}
