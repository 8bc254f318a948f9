namespace Torverex.Contracts.Internal.ShowManagement.Persistence
{
    /// <summary>
    /// A show file as it is stored.
    /// </summary>
    public interface IPersistentShowFile
    {
    }
}
