namespace SympholightCore.Cooperation.Management.Model.DataSynchronization
{
    /// <summary>
    /// A piece of work that a QueueTaskManager runs on its worker thread.
    /// </summary>
    internal interface IQueueTask
    {
        void DoTask();
    }
}
