namespace SympholightCore.Cooperation.Management.Model.DataSynchronization
{
    /// <summary>
    /// Reads and writes the synchronization model that the data synchronization sends between
    /// instances; the data management holds one.
    /// </summary>
    internal sealed class SyncModelManager
    {
    }
}
