/*
 * Token and expiry returned after a successful login, settable so a serializer can also rebuild
 * it.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace SympholightWebApi.Entities;

public class LoginTokenResponse
{
	/// <summary>
	/// Defaults make a parameterless instance expire at its own creation time, in local time, and
	/// carry an empty token rather than null.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private DateTime _expires = DateTime.Now;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _token = string.Empty;

	public DateTime Expires
	{
		get
		{
			return _expires;
		}
		set
		{
			_expires = value;
		}
	}

	public string Token
	{
		get
		{
			return _token;
		}
		set
		{
			_token = value;
		}
	}

	public LoginTokenResponse()
	{
	}

	public LoginTokenResponse(string token, DateTime expires)
	{
		Token = token;
		Expires = expires;
	}
}
