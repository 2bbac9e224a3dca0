using System;
using Bradelin.Mobile.Core.Logging.Enums;

namespace Bradelin.Mobile.Core.Logging
{
    /// <summary>
    /// A representation of logged information.
    /// </summary>
    public interface ILogStorageItem
    {
        /// <summary>
        /// Indicates the level of logging.
        /// </summary>
        EnAppLogLevel LogLevel { get; set; }

        /// <summary>
        /// Provides a descriptive message about this log item.
        /// </summary>
        string Message { get; set; }

        /// <summary>
        /// Date and Time specified when this log item was recorded.
        /// </summary>
        DateTime CreatedOn { get; set; }

        /// <summary>
        /// Who is logging?
        /// </summary>
        EnLogSource LoggedBy { get; set; }

        /// <summary>
        /// Custom data that should be saved with this log item.
        /// </summary>
        string CustomData { get; set; }
    }
}
