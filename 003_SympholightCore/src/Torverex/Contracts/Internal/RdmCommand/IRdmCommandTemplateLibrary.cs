using System;
using System.Collections.Generic;

namespace Torverex.Contracts.Internal.RdmCommand
{
	/// <summary>
	/// A named, versioned set of command templates.
	/// </summary>
	public interface IRdmCommandTemplateLibrary
	{
		int Version { get; }

		Guid Id { get; }

		string DisplayName { get; }

		IReadOnlyList<IRdmCommandTemplate> RdmCommands { get; }

		void AddCommandTemplate(IRdmCommandTemplate commandTemplate);
	}
}
