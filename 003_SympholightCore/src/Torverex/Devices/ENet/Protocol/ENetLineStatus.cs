namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// What a controller saw on a line (RDM, DALI) after it sent a request there.
	/// </summary>
	public enum ENetLineStatus : byte
	{
		/// <summary>A request (program to controller), or an answer was received.</summary>
		Answer = 0,

		/// <summary>Nothing answered within the protocol's time.</summary>
		NoAnswer = 1,

		/// <summary>Several devices answered at once (a frame that could not be read).</summary>
		Collision = 2
	}
}
