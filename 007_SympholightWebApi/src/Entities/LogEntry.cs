/*
 * Read-only API view of a log entry: each property forwards to the wrapped ILogEntry when read, so
 * nothing is copied at construction.
 */
using System;
using System.ComponentModel;
using Torverex.Contracts.Logging;

namespace SympholightWebApi.Entities;

public class LogEntry : ILogEntry
{
	/// <summary>
	/// Stored exactly as passed, with no null check.
	/// </summary>
	private readonly ILogEntry _logEntry;

	[ReadOnly(true)]
	public LogSeverity Severity => _logEntry.Severity;

	[ReadOnly(true)]
	public DateTime TimeStamp => _logEntry.TimeStamp;

	[ReadOnly(true)]
	public string Context => _logEntry.Context;

	[ReadOnly(true)]
	public string Message => _logEntry.Message;

	[ReadOnly(true)]
	public bool Notify => _logEntry.Notify;

	public LogEntry(ILogEntry logEntry)
	{
		_logEntry = logEntry;
	}
}
