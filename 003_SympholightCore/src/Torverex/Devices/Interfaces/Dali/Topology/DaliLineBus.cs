using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Dali.Engine;

namespace Torverex.Devices.Interfaces.Dali.Topology
{
	/// <summary>
	/// A DALI line of the system model: the master role is the controller's DALI line port, the
	/// slave role the DALI inputs of the devices on the line. LineInputType tells how the line's
	/// input devices report.
	/// </summary>
	public static class DaliLineBus
	{
		/// <summary>
		/// The identifier of the line input type attribute, as shows store it.
		/// </summary>
		public const string IdentifierLineInputType = "LineInputType";

		// The roles and attributes are made before the type that lists them.
		public static readonly BusRoleDescriptor MasterRole = new BusRoleDescriptor("Master", DaliLineOutputBusInterface.Type);

		public static readonly BusRoleDescriptor SlaveRole = new BusRoleDescriptor("Slave", DaliLineInputBusInterface.Type);

		public static readonly AttributeDescriptor<DaliLineInputType> AttributeLineInputType = new AttributeDescriptor<DaliLineInputType>(IdentifierLineInputType, DaliLineInputType.Poll);

		public static readonly BusType Type = new BusType(nameof(DaliLineBus), new IBusRoleDescriptor[] { MasterRole, SlaveRole },
			new AttributeDescriptor[] { AttributeLineInputType });
	}
}
