namespace Torverex.Contracts.Internal.RdmCommand
{
	/// <summary>
	/// One value of the parameter data of a command template.
	/// </summary>
	public interface IRdmCommandTemplateItem
	{
		string DisplayName { get; }

		string Description { get; }

		/// <summary>
		/// 1 for a mandatory item, 0 for an optional one.
		/// </summary>
		byte Occurrence { get; }
	}
}
