namespace Bradelin.Mobile.Core.Logging.Enums
{
    /// <summary>
    /// Represents a log level.
    /// </summary>
    public enum EnAppLogLevel
    {
        /// <summary>
        /// Fine-grained debug/diagnostics information.
        /// </summary>
        Debug = 10,

        /// <summary>
        /// Standard application information.
        /// </summary>
        Info = 20,

        /// <summary>
        /// Application warnings.
        /// </summary>
        Warning = 30,

        /// <summary>
        /// Application errors.
        /// </summary>
        Error = 40,

        UserInfo = 45,

        /// <summary>
        /// Suppress all logging messages.
        /// </summary>
        None = 50
    }
}
