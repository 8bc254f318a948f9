using System;
using Torverex.Contracts.Internal.Rdm.Enum;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Devices.Rdm.Model;

namespace Torverex.Devices.Interfaces.Rdm
{
	/// <summary>
	/// Follows the show's topology for RDM: the run-time model reads the show's devices (whether a
	/// found device is patched), a controller deleted from the show takes what was
	/// discovered behind its ports out of the RDM run-time model, and a controller whose port has
	/// RDM switched on or off is discovered again. A new show keeps what was discovered (the
	/// devices on the ports do not change with the show).
	/// </summary>
	public sealed class RdmShowTopologyObserver : ShowTopologyObserver
	{
		private readonly SympholightRdmManager _rdmManager;

		public RdmShowTopologyObserver(ISystemModel systemModel, SympholightRdmManager rdmManager)
			: base(systemModel)
		{
			_rdmManager = rdmManager ?? throw new ArgumentNullException(nameof(rdmManager));
			_rdmManager.ModelManager.RunTimeModel.SystemModel = systemModel;
		}

		protected override void OnAttributeChanged(IAttributeAccessorBase attribute)
		{
			if (ReferenceEquals(attribute.Descriptor, DmxMasterBusInterface.AttributeIsRdmEnabled) && attribute.Owner is IBusInterface port)
				_rdmManager.StartDiscovery(port.Device.ID);
		}

		protected override void OnDevicesDeleted(ISystemDevice[] devices)
		{
			foreach (var device in devices)
				_rdmManager.ModelManager.RunTimeModel.RemoveTopologyElement(new RdmModelElementId(device.ID, RdmModelElementTarget.Controller));
		}
	}
}
