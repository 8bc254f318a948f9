/*
 * Plain settable holder for a download request: where to fetch from, the user location to store
 * under, and the file name to use.
 */
using System.Diagnostics;
using Torverex.Contracts.UserAccess;

namespace SympholightWebApi.Entities;

public class FileDownloadArguments
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _source;

	/// <summary>
	/// Destination is a UserLocation value rather than a path string.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private UserLocation _destination;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _fileName;

	public string Source
	{
		get
		{
			return _source;
		}
		set
		{
			_source = value;
		}
	}

	public UserLocation Destination
	{
		get
		{
			return _destination;
		}
		set
		{
			_destination = value;
		}
	}

	public string FileName
	{
		get
		{
			return _fileName;
		}
		set
		{
			_fileName = value;
		}
	}
}
