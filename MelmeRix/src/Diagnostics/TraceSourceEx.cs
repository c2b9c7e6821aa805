/*
 * Wraps a TraceSource fetched by name from TraceManager.Sources and writes messages at four
 * levels, each followed by the caller's file, member and line. Exception logs at the Error level
 * with the exception's full text.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;

/*
 * TraceSource extensions. The "Verbose"  method seems to be the most useful for debugging, the others are primarily to match the default log levels used by logging frameworks.
 */

namespace MelmeRix.Diagnostics
{
	public class TraceSourceEx
	{
		public TraceSource UnderlyingSource { get; }

		public TraceSourceEx([NotNull] string name)
		{
			UnderlyingSource = TraceManager.Sources[name];
		}

		/// <summary>
		/// Sets the switch level to defaultLevel only when it is Off, so a level already set
		/// elsewhere is kept.
		/// </summary>
		public TraceSourceEx([NotNull] string name, SourceLevels defaultLevel)
		{
			UnderlyingSource = TraceManager.Sources[name];
			if (UnderlyingSource.Switch.Level == SourceLevels.Off) UnderlyingSource.Switch.Level = defaultLevel;
		}

		public void Verbose(string message, int eventid = 0, [CallerFilePath] string filePath = "", [CallerMemberName] string callerName = "", [CallerLineNumber] int callerLineNumber = -1)
		{
			UnderlyingSource.TraceEvent(TraceEventType.Verbose, eventid, $"{message}\r\n\r\nFile:\t{filePath}\r\nMember:\t{callerName}\r\nLine:\t{callerLineNumber}");
		}

		public void Information(string message, int eventid = 0, [CallerFilePath] string filePath = "", [CallerMemberName] string callerName = "", [CallerLineNumber] int callerLineNumber = -1)
		{
			UnderlyingSource.TraceEvent(TraceEventType.Information, eventid, $"{message}\r\n\r\nFile:\t{filePath}\r\nMember:\t{callerName}\r\nLine:\t{callerLineNumber}");
		}

		public void Warning(string message, int eventid = 0, [CallerFilePath] string filePath = "", [CallerMemberName] string callerName = "", [CallerLineNumber] int callerLineNumber = -1)
		{
			UnderlyingSource.TraceEvent(TraceEventType.Warning, eventid, $"{message}\r\n\r\nFile:\t{filePath}\r\nMember:\t{callerName}\r\nLine:\t{callerLineNumber}");
		}

		public void Error(string message, int eventid = 0, [CallerFilePath] string filePath = "", [CallerMemberName] string callerName = "", [CallerLineNumber] int callerLineNumber = -1)
		{
			UnderlyingSource.TraceEvent(TraceEventType.Error, eventid, $"{message}\r\n\r\nFile:\t{filePath}\r\nMember:\t{callerName}\r\nLine:\t{callerLineNumber}");
		}

		/// <summary>
		/// Uses the exception's ToString, so its type, message and stack trace go into the text,
		/// logged as Error.
		/// </summary>
		public void Exception(Exception ex, int eventid = 0, [CallerFilePath] string filePath = "", [CallerMemberName] string callerName = "", [CallerLineNumber] int callerLineNumber = -1)
		{
			UnderlyingSource.TraceEvent(TraceEventType.Error, eventid, $"{ex}\r\n\r\nFile:\t{filePath}\r\nMember:\t{callerName}\r\nLine:\t{callerLineNumber}");
		}
	}

}
