using System;
using Torverex.Contracts.Internal.Rdm.Enum;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;

namespace Torverex.Devices.Rdm.Model
{
	/// <summary>
	/// Names an element of the RDM topology: the controller, and as far as the target reaches,
	/// the port, the device's unique ID and the sub-device index.
	/// </summary>
	public sealed class RdmModelElementId : IEquatable<RdmModelElementId>
	{
		public RdmModelElementId(Guid controllerGuid, RdmModelElementTarget targetModelElement)
		{
			ControllerGuid = controllerGuid;
			TargetModelElement = targetModelElement;
		}

		public Guid ControllerGuid { get; }

		public RdmModelElementTarget TargetModelElement { get; }

		public uint? PortId { get; set; }

		public ushort? ManufacturerId { get; set; }

		public uint? DeviceId { get; set; }

		public ushort? SubDeviceIndex { get; set; }

		public bool IsRootDevice()
		{
			return TargetModelElement == RdmModelElementTarget.DeviceRootElement;
		}

		public bool IsPort()
		{
			return TargetModelElement == RdmModelElementTarget.Port;
		}

		public bool IsSubDevice()
		{
			return TargetModelElement == RdmModelElementTarget.Subdevice;
		}

		/// <summary>
		/// The fixture a device or sub-device element stands for; null for the other levels.
		/// </summary>
		public RdmIdentifier? ToFixtureIdentifier()
		{
			if ((!IsRootDevice() && !IsSubDevice()) || ManufacturerId == null || DeviceId == null)
				return null;

			return new RdmIdentifier(new RdmUniqueId(ManufacturerId.Value, DeviceId.Value), IsSubDevice() ? SubDeviceIndex : null);
		}

		/// <summary>
		/// The element one level up: sub-device to device, device to port, port to controller;
		/// null for the controller.
		/// </summary>
		public RdmModelElementId GetParentId()
		{
			switch (TargetModelElement)
			{
				case RdmModelElementTarget.Subdevice:
					return new RdmModelElementId(ControllerGuid, RdmModelElementTarget.DeviceRootElement) { PortId = PortId, ManufacturerId = ManufacturerId, DeviceId = DeviceId };
				case RdmModelElementTarget.DeviceRootElement:
					return new RdmModelElementId(ControllerGuid, RdmModelElementTarget.Port) { PortId = PortId };
				case RdmModelElementTarget.Port:
					return new RdmModelElementId(ControllerGuid, RdmModelElementTarget.Controller);
				default:
					return null;
			}
		}

		/// <summary>
		/// Whether this element lies below the given one in the topology (controller, port,
		/// device, sub-device).
		/// </summary>
		public bool IsDescendantFrom(RdmModelElementId ancestor)
		{
			for (var id = GetParentId(); id != null; id = id.GetParentId())
			{
				if (id.Equals(ancestor))
					return true;
			}

			return false;
		}

		public bool Equals(RdmModelElementId other)
		{
			return other != null && ControllerGuid == other.ControllerGuid && TargetModelElement == other.TargetModelElement
			       && PortId == other.PortId && ManufacturerId == other.ManufacturerId && DeviceId == other.DeviceId
			       && SubDeviceIndex == other.SubDeviceIndex;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as RdmModelElementId);
		}

		public override int GetHashCode()
		{
			return ControllerGuid.GetHashCode() ^ ((int) TargetModelElement << 28) ^ (int) (PortId ?? 0) << 20
			       ^ (ManufacturerId ?? 0) ^ (int) (DeviceId ?? 0) ^ (SubDeviceIndex ?? 0) << 8;
		}

		public override string ToString()
		{
			var text = ControllerGuid + "/" + TargetModelElement;
			if (PortId != null)
				text += "/" + PortId;
			if (ManufacturerId != null && DeviceId != null)
				text += "/" + new RdmUniqueId(ManufacturerId.Value, DeviceId.Value);
			if (SubDeviceIndex != null)
				text += "/" + SubDeviceIndex;
			return text;
		}
	}
}
