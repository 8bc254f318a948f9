/*
 * Credentials posted to log in; the Required attribute on both makes model validation reject a
 * null, empty or whitespace-only username or password.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;

namespace SympholightWebApi.Entities;

public class Login
{
	/// <summary>
	/// Kept as plain strings and hidden from the debugger display.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _username;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _password;

	[Required]
	[ReadOnly(false)]
	public string Username
	{
		get
		{
			return _username;
		}
		set
		{
			_username = value;
		}
	}

	[ReadOnly(false)]
	[Required]
	public string Password
	{
		get
		{
			return _password;
		}
		set
		{
			_password = value;
		}
	}
}
