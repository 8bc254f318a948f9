using System.Collections.Generic;

namespace Torverex.Contracts.Internal.RdmCommand
{
	/// <summary>
	/// An item whose value is chosen from a list.
	/// </summary>
	public interface IRdmCommandTemplateItemCombobox<T> : IRdmCommandTemplateItem
	{
		T Default { get; }

		IReadOnlyList<IRdmCommandTemplateItemComboboxEntry> RdmEntries { get; }
	}
}
