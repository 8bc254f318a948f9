using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;

namespace Torverex.Devices.Contracts.Internal.Configuration.Types
{
	/// <summary>
	/// The type of a device of the system model.
	/// </summary>
	public interface ISystemDeviceType
	{
		string Name { get; }

		string Manufacturer { get; }

		string DisplayName { get; }

		/// <summary>
		/// How devices of the type are drawn on a layout; null for a type that has no place there.
		/// </summary>
		ILayoutDescriptor LayoutDescriptor { get; }
	}
}
