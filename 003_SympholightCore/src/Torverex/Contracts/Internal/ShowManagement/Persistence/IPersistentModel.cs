namespace Torverex.Contracts.Internal.ShowManagement.Persistence
{
    /// <summary>
    /// A model as it is stored in a show file.
    /// </summary>
    public interface IPersistentModel
    {
        /// <summary>
        /// Gets the version of the stored model.
        /// </summary>
        int Version { get; }

        /// <summary>
        /// Gets a description of the model, used in log messages.
        /// </summary>
        string ModelDescription { get; }
    }
}
