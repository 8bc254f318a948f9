using System;
using Torverex.Devices.Rdm.Model.RunTimeModel;

namespace Torverex.Devices.Rdm.Model
{
	/// <summary>
	/// A topology element (controller, port, device, sub-device) was added to or removed from the
	/// RDM run-time model.
	/// </summary>
	public sealed class RdmModelTopologyElementChangedEventArgs : EventArgs
	{
		public RdmModelTopologyElementChangedEventArgs(RdmModelEventType eventType, RdmTopologyElement modelElement)
		{
			EventType = eventType;
			ModelElement = modelElement;
		}

		public RdmModelEventType EventType { get; }

		public RdmTopologyElement ModelElement { get; }

		public RdmModelElementId ModelElementId => ModelElement.Id;
	}
}
