using System.Collections.Generic;

namespace Torverex.Modbus.Configs
{
	/// <summary>
	/// A named set of values of a device config.
	/// </summary>
	public interface IValueConfigGroup
	{
		string Identifier { get; }

		IReadOnlyList<string> ValueIdentifiers { get; }

		bool IsValueIdentifierInGroup(string valueIdentifier);
	}
}
