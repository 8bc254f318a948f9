using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Torverex.Contracts.Internal.Rdm.NetFramework;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model.AttributeDefinitions;

namespace Torverex.Devices.Rdm.Model.RunTimeModel
{
	/// <summary>
	/// A controller, port, RDM device or sub-device of the RDM topology, with its child elements
	/// and the parameters read from it.
	/// </summary>
	public sealed class RdmTopologyElement : INotifyPropertyChanged
	{
		private readonly Dictionary<RdmModelElementId, RdmTopologyElement> children = new Dictionary<RdmModelElementId, RdmTopologyElement>();
		private readonly Dictionary<string, RdmElement> elements = new Dictionary<string, RdmElement>();

		public RdmTopologyElement(RdmModelElementId id)
		{
			Id = id;
			ReadOnlyChildrenCollection = new ReadOnlyDictionary<RdmModelElementId, RdmTopologyElement>(children);
		}

		public RdmModelElementId Id { get; }

		public RdmModelElementId RdmModelElementId => Id;

		public RdmTopologyElement Parent { get; internal set; }

		/// <summary>
		/// The run-time model the element is in.
		/// </summary>
		internal RdmRunTimeModel RunTimeModel { get; set; }

		/// <summary>
		/// Whether the device answered the last discovery of its port (controllers and ports: whether
		/// the controller is there).
		/// </summary>
		public bool IsConnected
		{
			get => isConnected;
			internal set
			{
				if (isConnected == value)
					return;
				isConnected = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsConnected)));
			}
		}

		private bool isConnected = true;

		/// <summary>
		/// Whether the RDM manager is discovering the devices below this element (a controller or
		/// one of its ports) now.
		/// </summary>
		public bool IsCurrentlyDiscovered
		{
			get => isCurrentlyDiscovered;
			internal set
			{
				if (isCurrentlyDiscovered == value)
					return;
				isCurrentlyDiscovered = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsCurrentlyDiscovered)));
			}
		}

		private bool isCurrentlyDiscovered;

		/// <summary>
		/// Whether a fixture of the show is patched to this found device: its DMX input is on a
		/// line fed by the controller port the device was found on, at the DMX start address the
		/// device reports.
		/// </summary>
		public bool IsPatched
		{
			get
			{
				var startAddress = (GetAttribute(RdmStaticDefs.DmxStartAddress) as RdmAttribute<ushort>)?.Value;
				var devices = RunTimeModel?.SystemModel?.Devices;
				if (startAddress == null || devices == null || Id.ToFixtureIdentifier() == null)
					return false;

				return devices.Select(device => device.FindSoleInterface(DmxSlaveBusInterface.Type))
					.Any(input => input != null && input.GetAttributeValue(DmxSlaveBusInterface.AttributeStartAddress) == startAddress
						&& input.BusConnection?.Bus?.GetRole(DmxBus.MasterRole)?.Devices.Any(output => output.Device.ID == Id.ControllerGuid && output.GetDmxOutputIndex() == Id.PortId) == true);
			}
		}

		/// <summary>
		/// The device's status from the status messages it reported: unknown while none was read,
		/// an error when one of them is an error, else ok.
		/// </summary>
		public RdmFilterStatusType Status
		{
			get
			{
				var messages = GetElement(RdmParameterId.StatusMessages)?.ReadOnlyAttributes.Values.OfType<RdmStatusMessageAttribute>().ToArray();
				if (messages == null || messages.Length == 0)
					return RdmFilterStatusType.RdmFilterStatus_Unknown;

				return messages.Any(message => message.Value.StatusMessage.StatusType == RdmStatusMessageType.ESTA_SD_ERROR)
					? RdmFilterStatusType.RdmFilterStatus_Error
					: RdmFilterStatusType.RdmFilterStatus_Ok;
			}
		}

		internal void NotifyStatusChanged()
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public ReadOnlyDictionary<RdmModelElementId, RdmTopologyElement> ReadOnlyChildrenCollection { get; }

		public RdmElement GetElement(string identifier)
		{
			lock (elements)
			{
				return elements.TryGetValue(identifier, out var element) ? element : null;
			}
		}

		/// <summary>
		/// The elements whose identifier starts with the prefix (the instances of a parameter).
		/// </summary>
		public IEnumerable<RdmElement> GetElementsByPrefix(string prefix)
		{
			lock (elements)
			{
				return elements.Values.Where(e => e.Identifier.StartsWith(prefix, System.StringComparison.Ordinal)).ToArray();
			}
		}

		public RdmElement GetElement(RdmParameterId parameterId)
		{
			return GetElement(RdmElement.GetIdentifier(parameterId));
		}

		/// <summary>
		/// The attribute of that identifier in any element of the device.
		/// </summary>
		public RdmAttributeBase GetAttribute(string identifier)
		{
			lock (elements)
			{
				foreach (var element in elements.Values)
				{
					var attribute = element.GetAttribute(identifier);
					if (attribute != null)
						return attribute;
				}
			}

			return null;
		}

		/// <summary>
		/// The attribute of that identifier in the element of that identifier; null if either is
		/// not there.
		/// </summary>
		public RdmAttributeBase GetAttribute(string elementIdentifier, string attributeIdentifier)
		{
			return GetElement(elementIdentifier)?.GetAttribute(attributeIdentifier);
		}

		internal RdmElement GetOrAddElement(string identifier)
		{
			lock (elements)
			{
				if (!elements.TryGetValue(identifier, out var element))
					elements[identifier] = element = new RdmElement(identifier) { Parent = this };
				return element;
			}
		}

		internal void AddChild(RdmTopologyElement child)
		{
			lock (children)
			{
				children[child.Id] = child;
			}

			child.Parent = this;
		}

		internal void RemoveChild(RdmTopologyElement child)
		{
			lock (children)
			{
				children.Remove(child.Id);
			}
		}
	}
}
