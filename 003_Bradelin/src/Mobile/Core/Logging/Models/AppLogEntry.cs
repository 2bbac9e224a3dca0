/*
 * Holds one log record. The constructor stamps CreatedOn with local time, which ClearLogs compares
 * against its cutoff, and every property stays settable afterwards.
 */
namespace Bradelin.Mobile.Core.Logging.Models
{
	using System;

	using Bradelin.Mobile.Core.Logging.Enums;

	public class AppLogEntry : ILogStorageItem
	{
		public EnAppLogLevel LogLevel { get; set; }
		public string Message { get; set; }
		public DateTime CreatedOn { get; set; }
		public EnLogSource LoggedBy { get; set; }
		public string CustomData { get; set; }

		public AppLogEntry(EnAppLogLevel logLevel, string message, EnLogSource loggedBy)
		{
			this.CreatedOn = DateTime.Now;
			this.LogLevel = logLevel;
			this.Message = message;
			this.LoggedBy = loggedBy;
		}
	}
}
