using System.Collections.Generic;

namespace Torverex.Contracts.Internal.Scripting
{
    /// <summary>
    /// The assemblies user scripts are compiled against besides the program's own.
    /// </summary>
    public interface IAdditionalScriptingAssembliesCollectionProvider
    {
        /// <summary>
        /// The full names of the assemblies.
        /// </summary>
        IReadOnlyCollection<string> ReferencedAssemblyNames { get; }

        /// <summary>
        /// The file names of the assemblies, as the compiler references them.
        /// </summary>
        IReadOnlyCollection<string> ReferencedAssemblyFileNames { get; }
    }
}
