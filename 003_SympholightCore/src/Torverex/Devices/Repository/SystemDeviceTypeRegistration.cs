using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Interfaces.Dali;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Devices.Interfaces.EBus.Topology;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.Devices.Interfaces.Protocols.TiUsb.Topology;
using Torverex.Devices.Interfaces.Serial.Local;
using Torverex.Devices.Interfaces.Serial.Topology;
using Torverex.Devices.Interfaces.SymplTrace.Topology;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.Repository
{
	/// <summary>
	/// Registers the device types held by the type holders of the device layer (every public
	/// static SystemDeviceType field of them) and the bus types of its lines with the system model.
	/// </summary>
	[SingletonService(typeof(ISystemDeviceTypeRegistration))]
	public sealed class SystemDeviceTypeRegistration : ISystemDeviceTypeRegistration
	{
		private static readonly Type[] TypeHolders =
		{
			typeof(SymplNodeTypes),
			typeof(LegacyENetControllerTypes),
			typeof(TiUsbInterfaceTypes),
			typeof(EBusEndpointTypes),
			typeof(LocalSerialPortType),
			typeof(SerialRs485EndpointTypes),
			typeof(DaliBallastType),
			typeof(DaliOsmInputTypes),
			typeof(DaliStdInputTypes)
		};

		private readonly SystemModel systemModel;

		public SystemDeviceTypeRegistration(SystemModel systemModel)
		{
			this.systemModel = systemModel ?? throw new ArgumentNullException(nameof(systemModel));
		}

		public void RegisterSystemModelTypes()
		{
			foreach (var deviceType in GetKnownDeviceTypes())
				systemModel.RegisterDeviceType(deviceType);
			foreach (var deviceType in ENetDeviceTypeMappings.GetSystemDeviceTypes())
				systemModel.RegisterDeviceType(deviceType);
			// The show file's reader finds the type of a saved line among these.
			foreach (var busType in new[] { DmxBus.Type, DaliLineBus.Type, EBusBus.Type, SerialRs485Bus.Type, SymplTraceSensorBus.Type })
				systemModel.RegisterBusType(busType);
		}

		internal static IEnumerable<SystemDeviceType> GetKnownDeviceTypes()
		{
			return TypeHolders.SelectMany(holder => holder.GetFields(BindingFlags.Static | BindingFlags.Public))
				.Where(field => typeof(SystemDeviceType).IsAssignableFrom(field.FieldType))
				.Select(field => (SystemDeviceType) field.GetValue(null))
				.Where(deviceType => deviceType != null);
		}
	}
}
