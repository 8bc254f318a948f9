namespace Torverex.Contracts.Rdm
{
	/// <summary>
	/// Makes the RDM commands the program sends.
	/// </summary>
	public interface IRdmCommandBuilder
	{
		IRdmCommand Build(ushort pid, bool isGetCommand, byte[] payload);
	}
}
