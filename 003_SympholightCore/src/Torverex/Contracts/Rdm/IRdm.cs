using System;
using System.Collections.Generic;

namespace Torverex.Contracts.Rdm
{
	/// <summary>
	/// The controllers and ports RDM commands can be sent to.
	/// </summary>
	public interface IRdm
	{
		IEnumerable<IRdmController> Controllers { get; }

		/// <summary>
		/// The controller of that device ID; null when it is not there.
		/// </summary>
		IRdmController GetControllerById(Guid controllerId);

		/// <summary>
		/// A port of the controller; null when the controller is not there or has no such port.
		/// </summary>
		IRdmPort GetPortById(Guid controllerId, byte portIndex);
	}
}
