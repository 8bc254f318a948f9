namespace Torverex.Contracts.Internal.ShowManagement.Persistence
{
    /// <summary>
    /// Follows the models of the show while they are cleared, loaded and saved.
    /// </summary>
    public interface IModelObserver
    {
        void BeforePrepareModelChange();

        void PrepareModelChange();

        bool Resynchronize();

        void NotifyResynchronizeCompleted();

        bool PrepareSaveToStream();

        void NotifySaveToStreamCompleted();
    }
}
