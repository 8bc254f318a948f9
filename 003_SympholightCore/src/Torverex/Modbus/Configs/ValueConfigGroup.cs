using System.Collections.Generic;

namespace Torverex.Modbus.Configs
{
	internal sealed class ValueConfigGroup : IValueConfigGroup
	{
		public ValueConfigGroup(string identifier, IReadOnlyList<string> valueIdentifiers)
		{
			Identifier = identifier;
			ValueIdentifiers = valueIdentifiers;
		}

		public string Identifier { get; }

		public IReadOnlyList<string> ValueIdentifiers { get; }

		public bool IsValueIdentifierInGroup(string valueIdentifier)
		{
			foreach (var identifier in ValueIdentifiers)
			{
				if (identifier == valueIdentifier)
					return true;
			}
			return false;
		}
	}
}
