/*
 * Immutable one-flag result telling the client whether an item is in use, set once by the
 * constructor.
 */
using System.Diagnostics;

namespace SympholightWebApi.Entities;

public class IsItemInUseResult
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly bool _isItemInUse;

	public bool IsItemInUse => _isItemInUse;

	public IsItemInUseResult(bool isItemInUse)
	{
		_isItemInUse = isItemInUse;
	}
}
