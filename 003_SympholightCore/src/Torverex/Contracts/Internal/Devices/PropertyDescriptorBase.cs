using System;

namespace Torverex.Contracts.Internal.Devices
{
	/// <summary>
	/// Describes a configuration property of a device: name, access, value type and the editor
	/// that shows and edits its value.
	/// </summary>
	public abstract class PropertyDescriptorBase
	{
		protected PropertyDescriptorBase(string name, PropertyAccess access, bool isPrimary, string editor)
		{
			Name          = name;
			Access        = access;
			IsPrimary     = isPrimary;
			Editor        = editor;
		}

		public string Name { get; }

		/// <summary>
		/// The name, as the property is identified by.
		/// </summary>
		public string Identifier => Name;

		/// <summary>
		/// The text that describes the property. The texts are not in this tree: it gives back the
		/// name, as the attribute descriptions do.
		/// </summary>
		public string Description => Name;

		public PropertyAccess Access { get; }

		/// <summary>
		/// True for the property that names the device.
		/// </summary>
		public bool IsPrimary { get; }

		/// <summary>
		/// The kind of editor for the value (for example an IP address editor), or a format.
		/// </summary>
		public string Editor { get; }

		public abstract Type ValueType { get; }

		public abstract object DefaultValueObject { get; }
	}
}
