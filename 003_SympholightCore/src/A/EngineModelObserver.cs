/*
 * Pauses the engine core when a model change is prepared and resumes it once resynchronisation
 * completes. The other hooks do nothing and return true, so this observer never blocks a
 * resynchronisation or a save.
 */
namespace A
{
    using Torverex.Contracts.Internal.Engine;
    using Torverex.Contracts.Internal.ShowManagement.Persistence;

    internal sealed class EngineModelObserver : IModelObserver
    {
        private readonly IEngineCoreInternal engineCore;

        public EngineModelObserver(IEngineCoreInternal engineCore)
        {
            this.engineCore = engineCore;
        }

        public void BeforePrepareModelChange()
        {
        }

        public void PrepareModelChange()
        {
            // The engine stays paused until NotifyResynchronizeCompleted calls Resume.
            this.engineCore.Pause();
        }

        public bool Resynchronize()
        {
            return true;
        }

        public void NotifyResynchronizeCompleted()
        {
            this.engineCore.Resume();
        }

        public bool PrepareSaveToStream()
        {
            return true;
        }

        public void NotifySaveToStreamCompleted()
        {
        }
    }
}
