/*
 * Response describing an uploaded file by name, byte size and SHA-256 string; the class stores
 * whatever it is given and computes nothing.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace SympholightWebApi.Entities;

public class FileUploadResponse
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _filename;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private long _fileSize;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _sha256;

	public string Filename
	{
		get
		{
			return _filename;
		}
		set
		{
			_filename = value;
		}
	}

	public long FileSize
	{
		get
		{
			return _fileSize;
		}
		set
		{
			_fileSize = value;
		}
	}

	public string Sha256
	{
		get
		{
			return _sha256;
		}
		set
		{
			_sha256 = value;
		}
	}

	/// <summary>
	/// The parameterless constructor leaves both strings null and the size 0, and allows a
	/// serializer to create the object.
	/// </summary>
	public FileUploadResponse()
	{
	}

	/// <summary>
	/// Assigns through the property setters.
	/// </summary>
	public FileUploadResponse(string filename, long fileSize, string sha256)
	{
		Filename = filename;
		FileSize = fileSize;
		Sha256 = sha256;
	}
}
