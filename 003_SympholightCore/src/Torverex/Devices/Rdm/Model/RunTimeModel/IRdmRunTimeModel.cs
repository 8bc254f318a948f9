using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;

namespace Torverex.Devices.Rdm.Model.RunTimeModel
{
	/// <summary>
	/// The RDM topology found on the controllers' DMX ports and the values read from the devices.
	/// </summary>
	public interface IRdmRunTimeModel
	{
		event EventHandler<RdmModelTopologyElementChangedEventArgs> TopologyElementChanged;

		event EventHandler<RdmModelAttributeChangedEventArgs> RdmAttributeChanged;

		event EventHandler<RdmModelElementChangedEventArgs> RdmElementChanged;

		ReadOnlyDictionary<RdmModelElementId, RdmTopologyElement> ReadOnlyTopologyElementDictionary { get; }

		RdmTopologyElement GetTopologyElement(RdmModelElementId id);

		/// <summary>
		/// The device or sub-device elements of a fixture (one per port it was found on).
		/// </summary>
		IEnumerable<RdmTopologyElement> FindTopologyElements(RdmIdentifier identifier);

		void RemoveTopologyElement(RdmModelElementId id);
	}
}
