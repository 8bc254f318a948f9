using System.Linq;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Topology
{
	/// <summary>
	/// The system device type that stands for an ENet device type in the system model (named
	/// after the ENet device type), or for a Sympl node the model of its hardware type.
	/// </summary>
	public static class ENetDeviceTypeMappings
	{
		public static ISystemDeviceType FindSystemDeviceType(ENetDeviceType deviceType, int hardwareType)
		{
			// A Sympl node is the model of the hardware type it reports.
			if (hardwareType > 0 && hardwareType <= SymplModels.Length)
				return SymplModels[hardwareType - 1];

			var name = hardwareType == 0 ? deviceType.ToString() : deviceType + "." + hardwareType;
			// One type object per name, so that the type a show names (and the system model has
			// registered) is the one found devices get.
			return KnownTypes.GetOrAdd(name, typeName => new ENetSystemDeviceType(typeName, deviceType == ENetDeviceType.DmxController));
		}

		/// <summary>
		/// The system device types of the ENet device types (hardware type 0), for the system model
		/// to register.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<ISystemDeviceType> GetSystemDeviceTypes()
		{
			return System.Enum.GetValues(typeof(ENetDeviceType)).Cast<ENetDeviceType>()
				.Where(deviceType => deviceType != ENetDeviceType.Unspecified)
				.Select(deviceType => FindSystemDeviceType(deviceType, 0))
				.ToArray();
		}

		/// <summary>
		/// The Sympl node models by the hardware type a node reports, from 1. The product's
		/// numbers are in no file: these are this tree's own, in the order SymplNodeTypes lists
		/// the models.
		/// </summary>
		private static readonly ISystemDeviceType[] SymplModels =
		{
			SymplNodeTypes.SymplBridge, SymplNodeTypes.SymplDali, SymplNodeTypes.SymplDmx, SymplNodeTypes.SymplEpix,
			SymplNodeTypes.SymplEssential, SymplNodeTypes.SymplEssential2, SymplNodeTypes.SymplFastDmx, SymplNodeTypes.SymplInput,
			SymplNodeTypes.SymplPixel, SymplNodeTypes.SymplProDmx, SymplNodeTypes.SymplProEpix, SymplNodeTypes.SymplPure,
			SymplNodeTypes.SymplPureSalesSample, SymplNodeTypes.SymplRelay, SymplNodeTypes.SymplSerial
		};

		private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, ISystemDeviceType> KnownTypes =
			new System.Collections.Concurrent.ConcurrentDictionary<string, ISystemDeviceType>();

		/// <summary>
		/// True for the system device types that stand for ENet device types (controllers): the
		/// types named after an ENet device type and the controller models (Sympl nodes and the
		/// older ENet controllers).
		/// </summary>
		public static bool IsENetDeviceType(ISystemDeviceType systemDeviceType)
		{
			var name = systemDeviceType?.Name;
			if (string.IsNullOrEmpty(name))
				return false;

			if (ControllerModels.Value.Contains(systemDeviceType))
				return true;

			var dot = name.IndexOf('.');
			return System.Enum.TryParse<ENetDeviceType>(dot < 0 ? name : name.Substring(0, dot), out var deviceType)
			       && deviceType != ENetDeviceType.Unspecified;
		}

		private static readonly System.Lazy<System.Collections.Generic.HashSet<ISystemDeviceType>> ControllerModels =
			new System.Lazy<System.Collections.Generic.HashSet<ISystemDeviceType>>(() =>
				new System.Collections.Generic.HashSet<ISystemDeviceType>(
					new[] { typeof(SymplNodeTypes), typeof(LegacyENetControllerTypes) }
						.SelectMany(holder => holder.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public))
						.Where(field => typeof(ISystemDeviceType).IsAssignableFrom(field.FieldType))
						.Select(field => (ISystemDeviceType) field.GetValue(null))));

		private sealed class ENetSystemDeviceType : ISystemDeviceType
		{
			/// <summary>
			/// A DMX controller has a DMX port (the master of the DMX line, or universe, it sends):
			/// the port the authoring tool gives a universe when it puts a found controller into the show.
			/// </summary>
			public ENetSystemDeviceType(string name, bool isDmxController)
			{
				Name = name;
				BusInterfaces = isDmxController
					? new[] { new Torverex.Devices.Configuration.Descriptors.BusInterfaceDescriptor("DMX 1", Torverex.Devices.Interfaces.Dmx.Topology.DmxMasterBusInterface.Type) }
					: new Torverex.Devices.Contracts.Internal.Configuration.Descriptors.IBusInterfaceDescriptor[0];
			}

			public string Name { get; }

			public string Manufacturer => string.Empty;

			public string DisplayName => Name;

			public Torverex.Devices.Contracts.Internal.Configuration.Descriptors.ILayoutDescriptor LayoutDescriptor => null;

			public System.Collections.Generic.IEnumerable<Torverex.Devices.Contracts.Internal.Configuration.Descriptors.IBusInterfaceDescriptor> BusInterfaces { get; }

			/// <summary>
			/// Controllers have no functions of a function class of their own.
			/// </summary>
			public Torverex.Devices.Configuration.DeviceFunctionClassCollection ConnectedFunctionClasses { get; } =
				new Torverex.Devices.Configuration.DeviceFunctionClassCollection(new Torverex.Devices.Configuration.DeviceFunctionClass[0]);
		}
	}
}
