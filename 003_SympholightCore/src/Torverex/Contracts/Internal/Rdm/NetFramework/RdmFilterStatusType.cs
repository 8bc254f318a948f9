namespace Torverex.Contracts.Internal.Rdm.NetFramework
{
	/// <summary>
	/// The status of a found RDM device from the status messages it reported: none read
	/// (unknown), no error among them (ok), or an error.
	/// </summary>
	public enum RdmFilterStatusType
	{
		RdmFilterStatus_Unknown,

		RdmFilterStatus_Ok,

		RdmFilterStatus_Error,
	}
}
