using System.Collections.Generic;

namespace Torverex.Contracts.Internal.RdmCommand
{
	/// <summary>
	/// Reads the command template libraries stored with the program.
	/// </summary>
	public interface IRdmCommandTemplateLibraryReader
	{
		IList<IRdmCommandTemplateLibrary> ImportTemplateLibraries();
	}
}
