using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;

namespace Torverex.Devices.Contracts.Internal.Configuration.Types
{
	/// <summary>
	/// The type of a device of the system model.
	/// </summary>
	public interface ISystemDeviceType : IAttributedElementType
	{
		string Name { get; }

		string Manufacturer { get; }

		string DisplayName { get; }

		/// <summary>
		/// How devices of the type are drawn on a layout; null for a type that has no place there.
		/// </summary>
		ILayoutDescriptor LayoutDescriptor { get; }

		/// <summary>
		/// The function classes of the functions devices of the type have.
		/// </summary>
		Torverex.Devices.Configuration.DeviceFunctionClassCollection ConnectedFunctionClasses { get; }

		/// <summary>
		/// The bus interfaces each device of the type has.
		/// </summary>
		System.Collections.Generic.IEnumerable<IBusInterfaceDescriptor> BusInterfaces { get; }
	}
}
