using System;
using Torverex.Devices.Rdm.Model.RunTimeModel;

namespace Torverex.Devices.Rdm.Logic.Args
{
	/// <summary>
	/// A step of the RDM discovery: the device element found or lost, or, when finished, the
	/// controller's element.
	/// </summary>
	public sealed class RdmDeviceDiscoveryEventArgs : EventArgs
	{
		public RdmDeviceDiscoveryEventArgs(RdmDeviceDiscoveryEventType eventType, RdmTopologyElement element)
		{
			EventType = eventType;
			Element = element;
		}

		public RdmDeviceDiscoveryEventType EventType { get; }

		public RdmTopologyElement Element { get; }
	}
}
