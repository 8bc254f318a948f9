namespace Torverex.Contracts.Internal.RdmCommand
{
	/// <summary>
	/// Whether a command template reads (GET) or writes (SET) its parameter.
	/// </summary>
	public enum RdmCommandClass
	{
		RdmGet,
		RdmSet,
		Get = RdmGet,
		Set = RdmSet
	}
}
