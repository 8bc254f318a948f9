using System;
using SympholightCore.Scripting.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Model
{
    partial class ScriptBlock
    {
        /// <summary>
        /// Starts the block's worker thread, which waits for the runs that call the script method.
        /// The script model tells the block when the show's script assembly changes.
        /// </summary>
        public ScriptBlock(RuntimeWorkflowModel owner, INotifyInitialized notifier, Guid blockId, object blockDescriptor,
            string targetId, ScriptModel scriptModel, WorkflowScheduleModes mode, Guid scheduleBlockId)
            : base(owner, notifier, ScriptDescriptors.Block, blockId, blockDescriptor, mode, scheduleBlockId, targetId)
        {
            _ScriptModel = scriptModel;
            _ResetEvent = new System.Threading.AutoResetEvent(false);
            _EndEvent = new System.Threading.AutoResetEvent(false);

            // The properties start with their descriptors' values; later changes come through
            // OnPropertyChanged.
            foreach (RuntimeBlockProperty property in Properties)
            {
                OnPropertyChanged(property);
            }

            _ScriptModel.ShowScriptsAssemblyChanged += OnShowScriptAssemblyChanged;
            _ThreadRunner = new System.Threading.Thread(ThreadStart) { IsBackground = true, Name = "Script block " + blockId };
            _ThreadRunner.Start();
        }
    }
}
