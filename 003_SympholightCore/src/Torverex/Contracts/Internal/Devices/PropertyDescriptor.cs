using System;

namespace Torverex.Contracts.Internal.Devices
{
	/// <summary>
	/// Describes a configuration property whose value is of type T.
	/// </summary>
	public class PropertyDescriptor<T> : PropertyDescriptorBase
	{
		public PropertyDescriptor(string name, PropertyAccess access, bool isPrimary, string editor, T defaultValue)
			: base(name, access, isPrimary, editor)
		{
			DefaultValue = defaultValue;
		}

		public T DefaultValue { get; }

		public override Type ValueType => typeof(T);

		public override object DefaultValueObject => DefaultValue;
	}
}
