using System;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali
{
	/// <summary>
	/// The DALI lines of a device.
	/// </summary>
	public interface IDaliInterface : IFunctionalInterface
	{
		/// <summary>
		/// Sends a forward frame for one of the lines (a DaliInterfaceCommandFrame names it).
		/// </summary>
		void SendDaliCommandFrame(IDaliCommandFrame frame);

		/// <summary>
		/// Sends a forward frame and returns what the line received in answer: the backward frame,
		/// nothing, or a collision of several answers.
		/// </summary>
		ENetLineStatus QueryDaliCommandFrame(IDaliCommandFrame frame, out byte answer);

		/// <summary>
		/// A 24-bit forward frame another device of a line sent (an event message of an input
		/// device); a DaliInterfaceCommandFrame names the line.
		/// </summary>
		event EventHandler<IDaliCommandFrame> DaliFrameReceived;
	}
}
