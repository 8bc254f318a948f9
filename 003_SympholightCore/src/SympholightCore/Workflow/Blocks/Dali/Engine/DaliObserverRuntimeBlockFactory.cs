/*
 * Builds DaliObserverRuntimeBlock instances for DaliObserverBlockType.BlockDefinition. Every new
 * block gets the same DALI manager, layout model and system model, which were checked for null
 * when the factory was created.
 */
using A;
using Torverex.Devices.Configuration;
using Torverex.Devices.Interfaces.Dali;
using Torverex.OldRenderEngine.Dali;
using SympholightCore;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration;
using System;

namespace SympholightCore.Workflow.Blocks.Dali.Engine
{
    /// <summary>
    /// Engine block factory for DaliObserverBlock.
    /// </summary>
    internal sealed class DaliObserverRuntimeBlockFactory : RuntimeBlockFactory
    {
        private readonly ExternalDaliManager _daliManager;
        private readonly Torverex.Devices.Arrangement.LayoutModel _layoutModel;
        private readonly ISystemModel _systemModel;

        public DaliObserverRuntimeBlockFactory(ExternalDaliManager daliManager,
            Torverex.Devices.Arrangement.LayoutModel layoutModel, ISystemModel systemModel)
            : base(DaliObserverBlockType.BlockDefinition)
            {
            // Each dependency is required, since every block built here subscribes to the DALI
            // manager and the layout model in its own constructor.
            if (daliManager == null)
            {
                throw new ArgumentNullException(EHC.H(121522));
            }

            if (layoutModel == null)
            {
                throw new ArgumentNullException(EHC.H(60885));
            }

            if (systemModel == null)
            {
                throw new ArgumentNullException(EHC.H(62944));
            }

            _daliManager = daliManager;
            _layoutModel = layoutModel;
            _systemModel = systemModel;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializedNotifier,
            Guid blockId, object blockData, WorkflowScheduleModes scheduleMode, Guid instanceId)
        {
            // No design-time lookup happens here, so a block is always returned, and its block
            // type is the same definition given to the base constructor.
            return new DaliObserverRuntimeBlock(workflowModel, initializedNotifier, DaliObserverBlockType.BlockDefinition, blockId, blockData,
                scheduleMode, instanceId, _daliManager, _layoutModel, _systemModel);
        }
    }
}
