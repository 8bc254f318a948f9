namespace SympholightCore.Cooperation.Management.Model.DataSynchronization
{
    /// <summary>
    /// Base of the data synchronization management.
    /// </summary>
    internal abstract class InternalDataSynchronizationManagement
    {
    }
}
