using System;
using System.Collections.Generic;

namespace Torverex.Contracts.Internal.RdmCommand
{
	/// <summary>
	/// A command that can be sent to RDM devices: its parameter, GET or SET, and the items its
	/// parameter data is made of.
	/// </summary>
	public interface IRdmCommandTemplate
	{
		int Version { get; }

		Guid Id { get; }

		ushort Pid { get; }

		RdmCommandClass CommandClass { get; }

		string DisplayName { get; }

		string Description { get; }

		IReadOnlyList<IRdmCommandTemplateItem> RdmItems { get; }

		void AddCommandTemplateItem(IRdmCommandTemplateItem item);
	}
}
