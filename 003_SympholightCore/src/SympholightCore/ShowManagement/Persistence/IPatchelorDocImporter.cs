using Torverex.Contracts.Internal.ShowManagement;


namespace SympholightCore.ShowManagement.Persistence
{
    /// <summary>
    /// Describes an interface for making import of patchelor-doc's possible.
    /// </summary>
    public interface IPatchelorDocImporter
    {
        /// <summary>
        /// Imports a patchelor-doc from a specified file.
        /// </summary>
        /// <param name="path">The patchelor-doc file path.</param>
        /// <returns>A <see cref="LoadShowResult"/> instance describing the import result.</returns>
        LoadShowResult Import(string path, bool importWires = true);
    }
}
