/*
 * Supplies the workflow designer with Rdm Sender blocks. The public constructor fixes the block
 * type to BlockTypePool.RdmSenderBlockType and the hierarchy entry to Descriptor. Each
 * CreateBlockCore call builds a new RdmSenderBlock that receives the factory's log service, RDM
 * manager, layout model and synchronization target, so every block made by one factory shares
 * these instances.
 */
using System;
using Torverex.Base.Data;
using Torverex.Contracts.Internal.Interfaces.Logging;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Interfaces.Rdm;
using SympholightCore.Workflow.Blocks.Rdm.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.FunctionDescriptors;

namespace SympholightCore.Workflow.Blocks.Rdm
{
    /// <summary>
    /// Design-time block factory for Rdm block.
    /// </summary>
    internal sealed partial class RdmSenderBlockFactory : DesignTimeBlockFactory
    {
        public override bool CreatesInstanceBasedBlocks
        {
            get { return false; }
        }

        private readonly IDebugLogService logService;
        private readonly SympholightRdmManager rdmManager;
        private readonly LayoutModel layoutModel;
        private readonly ISynchronizationTarget syncTarget;

        public RdmSenderBlockFactory(IDebugLogService logService, SympholightRdmManager rdmManager, LayoutModel layoutModel, ISynchronizationTarget syncTarget)
            : this(logService, rdmManager, layoutModel, BlockTypePool.RdmSenderBlockType, syncTarget)
        {
        }

        /// <summary>
        /// One static entry, shared by every instance of this factory and handed to the base
        /// constructor.
        /// </summary>
        private static readonly HierarchyElement Descriptor =  new HierarchyElement("RdmSender", "Rdm Sender", 95, 14, string.Empty, "Send Rdm data to a Device or Controller", true, true, false);

        private RdmSenderBlockFactory(IDebugLogService logService, SympholightRdmManager rdmManager, LayoutModel layoutModel, IBlockType blockType, ISynchronizationTarget syncTarget) : base(blockType, Descriptor)
        {
            this.logService = logService;
            // The log service is stored as given, while the other three services must be non-null;
            // the shared snippet string is passed as the ArgumentNullException's parameter name.
            this.rdmManager = rdmManager ?? throw new ArgumentNullException(Strings.SharedSnippets.ActionArgumentNull);
            this.layoutModel = layoutModel ?? throw new ArgumentNullException(Strings.SharedSnippets.ActionArgumentNull);
            this.syncTarget = syncTarget ?? throw new ArgumentNullException(Strings.SharedSnippets.ActionArgumentNull);
        }

        /// <summary>
        /// Position, block type, id, schedule mode and workflow id come from the caller, and the
        /// services come from the fields set in the constructor.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string name, double xPosition, double yPosition, Guid blockType, Guid id, WorkflowScheduleModes scheduleMode, Guid workflowId)
        {
            return new RdmSenderBlock(model, xPosition, yPosition, blockType, id, scheduleMode, workflowId, logService, rdmManager, layoutModel, syncTarget);
        }
    }
}
