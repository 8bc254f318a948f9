namespace Torverex.Contracts.Internal.RdmCommand
{
	/// <summary>
	/// One choice of a combobox item.
	/// </summary>
	public interface IRdmCommandTemplateItemComboboxEntry
	{
		string DisplayName { get; }

		string Description { get; }
	}

	/// <summary>
	/// One choice of a combobox item and the value it stands for.
	/// </summary>
	public interface IRdmCommandTemplateItemComboboxEntry<T> : IRdmCommandTemplateItemComboboxEntry
	{
		T Value { get; }
	}
}
