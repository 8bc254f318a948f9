namespace Torverex.Contracts.Rdm
{
	/// <summary>
	/// An RDM command to send: parameter ID, GET or SET, and the parameter data.
	/// </summary>
	public interface IRdmCommand
	{
		ushort Pid { get; }

		bool IsGetCommand { get; }

		byte[] Payload { get; }
	}
}
