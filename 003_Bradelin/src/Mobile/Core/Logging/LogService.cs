/*
 * Keeps one process-wide log. Every level helper funnels into Log, which drops entries below
 * MinLogLevel, then stores the entry in memory, optionally echoes it to the console, and hands it
 * to every registered storage. Storages can also seed the memory list with their saved entries.
 * The clear methods empty both memory and every storage. Two separate locks guard the entry list
 * and the storage list, and no method holds both at once.
 */
namespace Bradelin.Mobile.Core.Logging
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Globalization;

	using Microsoft.AppCenter.Crashes;

	using Bradelin.Mobile.Core.Logging.Enums;
	using Bradelin.Mobile.Core.Logging.Models;

	public class LogService
	{
		/// <summary>
		/// volatile lets the double-checked read in Instance see a fully built object without
		/// taking the lock on every call.
		/// </summary>
		private static volatile LogService _instance;
		private static readonly object SyncRoot = new object();

		public static LogService Instance
		{
			get
			{
				if (_instance == null)
				{
					lock (SyncRoot)
					{
						if (_instance == null)
						{
							_instance = new LogService();
						}
					}
				}

				return _instance;
			}
		}

		/// <summary>
		/// Log compares levels by enum order: a level that sorts below this value is discarded.
		/// </summary>
		public EnAppLogLevel MinLogLevel { get; set; } = EnAppLogLevel.None;
		public bool AppCenterTracking { get; set; } = true;


		private DateTime _firstLog;
		/// <summary>
		/// Starts at construction time, so the first console line's gap is measured from when the
		/// singleton was created.
		/// </summary>
		private DateTime _lastLog = DateTime.Now;

		private readonly List<AppLogEntry> _logEntries = new List<AppLogEntry>();
		private readonly object _syncLogEntries = new object();

		private readonly List<ILogStorage> _logStorageList = new List<ILogStorage>();
		private readonly object _syncLogStorageList = new object();

		private LogService()
		{
			this.DoConsoleLog = false;
			this.IsStopWatching = false;
		}

		public bool DoConsoleLog { get; set; }
		public bool IsStopWatching { get; set; }

		public EnLogOutputVariant LogOutputVariant { get; set; }

		/// <summary>
		/// The storage is added before its saved entries load, so entries logged in the meantime
		/// also reach it and may sit in memory ahead of the older loaded ones.
		/// </summary>
		public async void RegisterLogStorage(ILogStorage storage, bool loadLogsFromStorage = true)
		{
			lock (this._syncLogStorageList)
			{
				this._logStorageList.Add(storage);
			}

			if (!loadLogsFromStorage)
			{
				return;
			}

			try
			{
				var logsFromStorage = await storage.GetLogsFromStorage();
				lock (this._syncLogEntries)
				{
					// Loaded entries are appended after any already in memory. Each stored item must
					// be an AppLogEntry or the cast throws, and the load stops there.
					foreach (var logItem in logsFromStorage)
					{
						this._logEntries.Add((AppLogEntry)logItem);
					}
				}
			}
			catch (Exception ex)
			{
				// async void: an exception left here would end the app
				this.LogError(ex);
			}
		}

		public void UnRegisterLogStorage(ILogStorage storage)
		{
			lock (this._syncLogStorageList)
			{
				this._logStorageList.Remove(storage);
			}
		}

		public void Log(EnAppLogLevel logLevel, string message, EnLogSource loggedBy, string customData)
		{
			if (logLevel < this.MinLogLevel)
			{
				return;
			}

			var appLogEntry = new AppLogEntry(logLevel, message, loggedBy)
			{
				CustomData = customData,
			};

			lock (this._syncLogEntries)
			{
				this._logEntries.Add(appLogEntry);
			}

			if (this.DoConsoleLog)
			{
				this.WriteConsoleLog(message);
			}

			this.WriteStorageLog(appLogEntry);
		}

		public void LogDebug(string message, EnLogSource loggedBy = EnLogSource.System, string customData = null)
		{
			this.Log(EnAppLogLevel.Debug, message, loggedBy, customData);
		}

		public void LogInfo(string message, EnLogSource loggedBy = EnLogSource.System, string customData = null)
		{
			this.Log(EnAppLogLevel.Info, message, loggedBy, customData);
		}

		public void LogWarning(string message, EnLogSource loggedBy = EnLogSource.System, string customData = null)
		{
			this.Log(EnAppLogLevel.Warning, message, loggedBy, customData);
		}

		public void LogError(string message, EnLogSource loggedBy = EnLogSource.System, string customData = null)
		{
			this.Log(EnAppLogLevel.Error, message, loggedBy, customData);
		}

		public void LogError(Exception ex, EnLogSource loggedBy = EnLogSource.System, string customData = null)
		{
			// Crash reporting happens before the level check in Log, so the exception is sent to
			// App Center even when Error entries are filtered out.
			if (this.AppCenterTracking)
			{
				Crashes.TrackError(ex);
			}

			this.Log(EnAppLogLevel.Error, ex.ToString(), loggedBy, customData);
		}

		public void LogUserInfo(string message, EnLogSource loggedBy = EnLogSource.System, string customData = null)
		{
			this.Log(EnAppLogLevel.UserInfo, message, loggedBy, customData);
		}

		public IEnumerable<AppLogEntry> GetLogEntries()
		{
			lock (this._syncLogEntries)
			{
				// Returns a copy taken under the lock, so callers can enumerate it while other
				// threads keep logging.
				return new List<AppLogEntry>(this._logEntries);
			}
		}

		public void ClearLogs()
		{
			lock (this._syncLogEntries)
			{
				this._logEntries.Clear();
			}

			this.ClearStorageLog();
		}

		public void ClearLogs(DateTime olderThan)
		{
			lock (this._syncLogEntries)
			{
				// The cutoff is inclusive: an entry created exactly at olderThan is removed too.
				this._logEntries.RemoveAll(p => p.CreatedOn <= olderThan);
			}

			this.CleanUpStorageLog(olderThan);
		}

		private void WriteConsoleLog(string message)
		{
			var now = DateTime.Now;
			if (this._firstLog == DateTime.MinValue)
			{
				this._firstLog = DateTime.Now;
			}

			var msSinceLastLog = now.Subtract(this._lastLog).TotalMilliseconds;
			var msSinceFirstLog = now.Subtract(this._firstLog).TotalMilliseconds;

			// Frame 0 is this method and frame 1 is Log, so frame 2 is whatever called Log; that
			// method's name is appended to the line.
			var callerFrame = new StackTrace().GetFrame(2);
			var callingMethod = callerFrame != null ? callerFrame.GetMethod().Name : "";

			// The printed timestamp is UTC while the gaps come from local DateTime.Now readings.
			var timestamp = DateTime.UtcNow.ToString(@"yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

			// With any other output variant nothing is printed, but _lastLog is still moved
			// forward below.
			if (this.LogOutputVariant == EnLogOutputVariant.Console)
			{
				var stopWatchInfo = this.IsStopWatching ? $"{timestamp} Diff: {msSinceLastLog}/{msSinceFirstLog} - " : "";

				Console.WriteLine($"[Log]: {stopWatchInfo} {message} @{callingMethod}");
			}
			else if (this.LogOutputVariant == EnLogOutputVariant.Csv)
			{
				// Fields are separated by semicolons: timestamp, ms since last, ms since first,
				// then message and caller; without stopwatching only message and caller follow the
				// tag.
				var stopWatchInfo = this.IsStopWatching ? $"{timestamp};{msSinceLastLog};{msSinceFirstLog};" : "";

				Console.WriteLine($"[LogCsv];{stopWatchInfo}{message};{callingMethod}");
			}

			this._lastLog = now;
		}

		private void WriteStorageLog(ILogStorageItem appLogEntry)
		{
			if (appLogEntry == null)
			{
				return;
			}

			lock (this._syncLogStorageList)
			{
				foreach (var logStorage in this._logStorageList)
				{
					// Nothing here awaits this call, so any work it continues asynchronously is
					// neither waited for nor checked for failure.
					logStorage.WriteLogToStorageAsync(appLogEntry);
				}
			}
		}

		private void ClearStorageLog()
		{
			lock (this._syncLogStorageList)
			{
				foreach (var logStorage in this._logStorageList)
				{
					logStorage.ClearStorageAsync();
				}
			}
		}

		private void CleanUpStorageLog(DateTime olderThan)
		{
			lock (this._syncLogStorageList)
			{
				foreach (var logStorage in this._logStorageList)
				{
					logStorage.CleanUpStorageAsync(olderThan);
				}
			}
		}
	}
}
