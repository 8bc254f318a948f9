using System;

namespace Torverex.Contracts.Rdm
{
	/// <summary>
	/// A controller whose DMX ports carry RDM.
	/// </summary>
	public interface IRdmController
	{
		Guid Id { get; }

		/// <summary>
		/// Sends the command on every port of the controller (see IRdmPort.Send).
		/// </summary>
		void Send(IRdmCommand command, IRdmDeviceId deviceId);
	}
}
