namespace Torverex.Contracts.Internal.RdmCommand
{
	/// <summary>
	/// An item whose value is entered within a range.
	/// </summary>
	public interface IRdmCommandTemplateItemField<T> : IRdmCommandTemplateItem
	{
		T Min { get; }

		T Max { get; }

		T Default { get; }
	}
}
