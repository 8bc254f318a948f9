using System;

namespace Torverex.Contracts.Internal.Devices
{
	/// <summary>
	/// Whether a configuration property of a device may be read and written.
	/// </summary>
	[Flags]
	public enum PropertyAccess
	{
		None = 0,
		Read = 1,
		ReadOnly = Read,
		Write = 2 | Read,
		ReadWrite = Write,
		WriteOnly = 2
	}
}
