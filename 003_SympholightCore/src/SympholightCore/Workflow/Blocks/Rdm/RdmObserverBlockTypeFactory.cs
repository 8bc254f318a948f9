/*
 * Registers the RdmObserver block type with the base factory and builds each RdmObserverBlock with
 * the updater cache, layout model and RDM manager it holds. Every block it creates therefore
 * shares one updater cache.
 */
using System;

using Torverex.Devices.Arrangement;
using Torverex.Devices.Interfaces.Rdm;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Rdm
{
    /// <summary>
    /// Instantiates and schedules <see cref="RdmObserverBlock"/> instances.
    /// </summary>
    internal sealed class RdmObserverBlockTypeFactory : RuntimeBlockFactory
    {
        /// <summary>
        /// Creates and returns a <see cref="RdmObserverBlockTypeFactory"/>.
        /// </summary>
        public RdmObserverBlockTypeFactory( RdmObserverBasicContentUpdaterCache fixtureMgrManager, LayoutModel luout_mdl, SympholightRdmManager rdmManager )
            : base(BlockTypes.RdmObserver)
        {
            // The dependencies are stored as given, with no null checks, and handed unchanged to
            // every block.
            this._fixtureMgrManager = fixtureMgrManager;
            this._luout_mdl = luout_mdl;
            this._rdmManager = rdmManager;
        }

        /// <summary>
        /// Creates and returns a <see cref="RdmObserverBlock"/>.
        /// </summary>
        internal override RuntimeBlock CreateRuntimeBlock( RuntimeWorkflowModel outerWorkflow, INotifyInitialized notifyInitializationHandler, Guid templateBlockID, object castResult, WorkflowScheduleModes scheduleMode, Guid userData )
        {
            // The type comes from the base's ManufacturedType, and the final constructor argument
            // is always null.
            RuntimeBlock blk = new RdmObserverBlock(outerWorkflow, notifyInitializationHandler, base.ManufacturedType, templateBlockID, castResult, scheduleMode, userData, this._fixtureMgrManager, this._luout_mdl, this._rdmManager, null);
            return blk;
        }

        private readonly RdmObserverBasicContentUpdaterCache _fixtureMgrManager;
        private readonly LayoutModel _luout_mdl;
        private readonly SympholightRdmManager _rdmManager;
    }
}
