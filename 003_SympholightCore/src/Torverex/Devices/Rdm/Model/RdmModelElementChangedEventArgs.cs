using System;
using Torverex.Devices.Rdm.Model.RunTimeModel;

namespace Torverex.Devices.Rdm.Model
{
	/// <summary>
	/// An element (one parameter's values) of a topology element was added, changed or removed.
	/// </summary>
	public sealed class RdmModelElementChangedEventArgs : EventArgs
	{
		public RdmModelElementChangedEventArgs(RdmModelEventType eventType, RdmElement modelElement)
		{
			EventType = eventType;
			ModelElement = modelElement;
		}

		public RdmModelEventType EventType { get; }

		public RdmElement ModelElement { get; }

		/// <summary>
		/// The id of the topology element the element belongs to.
		/// </summary>
		public RdmModelElementId ModelElementId => ModelElement.Parent?.Id;

		/// <summary>
		/// Whether the element belongs to the given topology element.
		/// </summary>
		public bool IsChildOf(RdmTopologyElement topologyElement)
		{
			return topologyElement != null && ModelElement.Parent == topologyElement;
		}
	}
}
