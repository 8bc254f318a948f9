/*
 * Creates the run-time logic for RDM observer blocks. The three collaborators given to the
 * constructor are stored once and passed into every RdmObserverBlockRunTimeLogic this factory
 * builds, so all blocks from one factory share the same instances. The base constructor ties the
 * factory to RuntimeBlockTypeIds.RdmObserver.
 */
using System;

using Torverex.Devices.Arrangement;
using Torverex.Devices.Interfaces.Rdm;

using SympholightCore.Workflow.Blocks.Rdm.Engine;
using SympholightCore.Workflow.Blocks.Rdm.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Rdm.Observer
{
    /// <summary>
    /// Instance factory for the RDM observer run time logic.
    /// </summary>
    /// <seealso cref="SympholightCore.Workflow.Engine.RuntimeBlockFactory" />
    internal sealed class RdmObserverBlockFactory : RuntimeBlockFactory
    {
        /// <summary>
        /// The manager of the observer targets.
        /// </summary>
        private readonly RdmObserverBlockUpdaterManager _observerTargetsManager;
        /// <summary>
        /// The layout model.
        /// </summary>
        private readonly LayoutModel _trackModel;
        /// <summary>
        /// The RDM manager.
        /// </summary>
        private readonly SympholightRdmManager _sympholightRdmManager;

        public RdmObserverBlockFactory(RdmObserverBlockUpdaterManager observerTargetsManager, LayoutModel trackModel,
            SympholightRdmManager sympholightRdmManager)
            : base(RuntimeBlockTypeIds.RdmObserver)
        {
            // No null checks are made here, so a null argument is stored and passed on to each
            // created block as it is.
            _observerTargetsManager = observerTargetsManager;
            _trackModel = trackModel;
            _sympholightRdmManager = sympholightRdmManager;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized workflowBlock,
            Guid instanceId, object initialConfiguration, WorkflowScheduleModes scheduleMode,
            Guid precedingBlock)
        {
            // The per-instance arguments are forwarded unchanged. ManufacturedType comes from the
            // base class, the shared collaborators are appended, and the last argument is always
            // null.
            return new RdmObserverBlockRunTimeLogic(workflowModel, workflowBlock, ManufacturedType, instanceId,
                initialConfiguration, scheduleMode, precedingBlock,
                _observerTargetsManager, _trackModel, _sympholightRdmManager, null);
        }
    }
}
