using System.Collections.Generic;

namespace Torverex.Contracts.Internal.RdmCommand
{
	/// <summary>
	/// The command template libraries: the stored ones and the standard one.
	/// </summary>
	public interface IRdmCommandTemplateLibraryManager
	{
		bool LoadPersistentLibraries();

		IReadOnlyList<IRdmCommandTemplateLibrary> Libraries { get; }
	}
}
