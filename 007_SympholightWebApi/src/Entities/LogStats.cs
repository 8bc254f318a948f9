/*
 * Mutable container for log statistics filled in by a caller: a maximum entry count, a total,
 * per-severity counts from fatal down to debug, and the first and last entry timestamps. No member
 * computes or cross-checks anything, so the total need not equal the sum of the severity counts
 * and FirstEntry is not required to precede LastEntry unless whoever fills it makes it so.
 */
using System;
using System.Diagnostics;

namespace SympholightWebApi.Entities;

public class LogStats
{
	/// <summary>
	/// MaxEntries sits beside TotalEntries but the class never caps or compares one against the
	/// other.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int _maxEntries;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int _totalEntries;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int _fatalEntries;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int _errorEntries;

	/// <summary>
	/// The field and its property use the plural "Warnings" spelling, which is the name a
	/// serializer would emit.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int _warningsEntries;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int _infoEntries;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int _debugEntries;

	/// <summary>
	/// Both timestamps stay DateTime.MinValue until set, which is what a client sees if the caller
	/// never assigns them.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private DateTime _firstEntry;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private DateTime _lastEntry;

	public int MaxEntries
	{
		get
		{
			return _maxEntries;
		}
		set
		{
			_maxEntries = value;
		}
	}

	public int TotalEntries
	{
		get
		{
			return _totalEntries;
		}
		set
		{
			_totalEntries = value;
		}
	}

	public int FatalEntries
	{
		get
		{
			return _fatalEntries;
		}
		set
		{
			_fatalEntries = value;
		}
	}

	public int ErrorEntries
	{
		get
		{
			return _errorEntries;
		}
		set
		{
			_errorEntries = value;
		}
	}

	public int WarningsEntries
	{
		get
		{
			return _warningsEntries;
		}
		set
		{
			_warningsEntries = value;
		}
	}

	public int InfoEntries
	{
		get
		{
			return _infoEntries;
		}
		set
		{
			_infoEntries = value;
		}
	}

	public int DebugEntries
	{
		get
		{
			return _debugEntries;
		}
		set
		{
			_debugEntries = value;
		}
	}

	public DateTime FirstEntry
	{
		get
		{
			return _firstEntry;
		}
		set
		{
			_firstEntry = value;
		}
	}

	public DateTime LastEntry
	{
		get
		{
			return _lastEntry;
		}
		set
		{
			_lastEntry = value;
		}
	}
}
