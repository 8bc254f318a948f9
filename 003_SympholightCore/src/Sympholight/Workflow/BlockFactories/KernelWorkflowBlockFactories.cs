/*
 * Provides the runtime block factories for the min-value and max-value kernel blocks. Each factory
 * is created once as a static Instance bound to its block type descriptor, and CreateRuntimeBlock
 * passes every argument unchanged to a new runtime control, which hands them to KernelRuntimeBlock
 * together with that same descriptor. The runtime controls add no behavior beyond their base
 * class.
 */
using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using Torverex.Devices.Interfaces.AnalogIo.States;
using Sympholight.Workflow.BlockTypes;

namespace Sympholight.Workflow.BlockFactories
{
    internal class MinValueRuntimeControl : KernelRuntimeBlock
    {
        /// <summary>
        /// Passes MinValueType.Descriptor itself, so a block built here carries that type whichever
        /// factory created it.
        /// </summary>
        public MinValueRuntimeControl(RuntimeWorkflowModel workflowModel, INotifyInitialized properties, Guid workflowBlockId, object state, WorkflowScheduleModes scheduleMode, Guid scheduleBlockId)
            : base(workflowModel, properties, MinValueType.Descriptor, workflowBlockId, state, scheduleMode, scheduleBlockId)
        {
        }
    }

    internal class MinValue : RuntimeBlockFactory
    {
        public MinValue(IBlockType owningType)
            : base(owningType)
        {
        }

        /// <summary>
        /// Shared factory instance, bound to MinValueType.Descriptor through the base constructor.
        /// </summary>
        public static MinValue Instance = new MinValue(MinValueType.Descriptor);

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized runtimeBlockProperties, Guid workflowBlockId, object state, WorkflowScheduleModes scheduleMode, Guid scheduleBlockId)
        {
            return new MinValueRuntimeControl(workflowModel, runtimeBlockProperties, workflowBlockId, state, scheduleMode,
                scheduleBlockId);
        }
    }

    internal class MaxValueRuntimeControl : KernelRuntimeBlock
    {
        public MaxValueRuntimeControl(RuntimeWorkflowModel workflowModel, INotifyInitialized properties, Guid workflowBlockId, object state, WorkflowScheduleModes scheduleMode, Guid scheduleBlockId)
            : base(workflowModel, properties, MaxValueType.Descriptor, workflowBlockId, state, scheduleMode, scheduleBlockId)
        {
        }
    }

    internal class MaxValue : RuntimeBlockFactory
    {
        public MaxValue(IBlockType owningType)
            : base(owningType)
        {
        }

        public static MaxValue Instance = new MaxValue(MaxValueType.Descriptor);

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized runtimeBlockProperties, Guid workflowBlockId, object state, WorkflowScheduleModes scheduleMode, Guid scheduleBlockId)
        {
            // Each call creates a fresh MaxValueRuntimeControl; no runtime block is cached or
            // reused.
            return new MaxValueRuntimeControl(workflowModel, runtimeBlockProperties, workflowBlockId, state, scheduleMode,
                scheduleBlockId);
        }
    }
}
