using System;
using Torverex.Devices.Rdm.Model.RunTimeModel;

namespace Torverex.Devices.Rdm.Model
{
	/// <summary>
	/// An attribute (a value read from a device) of the RDM run-time model was added or changed.
	/// </summary>
	public sealed class RdmModelAttributeChangedEventArgs : EventArgs
	{
		public RdmModelAttributeChangedEventArgs(RdmModelEventType eventType, RdmModelElementId modelElementId, RdmAttributeBase modelElement)
		{
			EventType = eventType;
			ModelElementId = modelElementId;
			ModelElement = modelElement;
		}

		public RdmModelEventType EventType { get; }

		/// <summary>
		/// The topology element the attribute belongs to.
		/// </summary>
		public RdmModelElementId ModelElementId { get; }

		public RdmAttributeBase ModelElement { get; }

		/// <summary>
		/// Whether the change came from the model itself (what was read from the device); the model
		/// raises no other changes.
		/// </summary>
		public bool FromInternal => true;

		/// <summary>
		/// The element (parameter) of the attribute.
		/// </summary>
		public RdmElement Parent => ModelElement.Parent;

		/// <summary>
		/// Whether the attribute belongs to an element of the given topology element.
		/// </summary>
		public bool IsChildOf(RdmTopologyElement topologyElement)
		{
			return topologyElement != null && ModelElement.Parent?.Parent == topologyElement;
		}
	}
}
