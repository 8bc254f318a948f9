/*
 * Ties model changes to the engine: it pauses the engine while a model change is prepared and
 * resumes it once resynchronization is reported complete. The remaining callbacks do nothing or
 * return true.
 */
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Engine;
using Torverex.Contracts.Internal.ShowManagement.Persistence;

namespace SympholightCore
{
    sealed internal class ModelObserver : IModelObserver
    {
        readonly IEngineCoreInternal _engineCore;
        public ModelObserver(IEngineCoreInternal engineCore)
        {
            _engineCore = engineCore;
        }

        public void BeforePrepareModelChange()
        {
        }

        public void PrepareModelChange()
        {
            _engineCore.Pause();
        }

        /// <summary>
        /// Returns true without doing any work here.
        /// </summary>
        public bool Resynchronize()
        {
            return true;
        }

        public void NotifyResynchronizeCompleted()
        {
            _engineCore.Resume();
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
