/*
 * Design-time factory for the tag trigger block. It keeps the device model provider, interface
 * repository and synchronization target it was given, and passes them to each
 * SymplTraceTagTriggerDesignTimeBlock it creates, so every such block listens to the same sources.
 */
using System;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Interfaces.SymplTrace;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.SymplTrace.Model
{
    internal sealed class SymplTraceTagTriggerBlockFactory : DesignTimeBlockFactory
    {
        /// <summary>
        /// These fields are shared by every block this factory creates, and each block subscribes
        /// to events on them.
        /// </summary>
        private readonly DeviceModelProvider deviceModelProvider;
        private readonly SymplTraceInterfaceRepository interfaceRepository;
        private readonly ISynchronizationTarget synchronizationTarget;

        public SymplTraceTagTriggerBlockFactory(
            DeviceModelProvider deviceModelProvider,
            SymplTraceInterfaceRepository interfaceRepository,
            ISynchronizationTarget synchronizationTarget)
            : base(SymplTraceTagTriggerBlock.Type, hierarchy)
        {
            this.deviceModelProvider = deviceModelProvider;
            this.interfaceRepository = interfaceRepository;
            this.synchronizationTarget = synchronizationTarget;
        }

        /// <summary>
        /// This field is static, so it is initialized before the instance constructor passes it to
        /// the base class.
        /// </summary>
        private static readonly HierarchyElement hierarchy = new HierarchyElement(
            "SymplTrace",
            SymplTraceTagTriggerBlock.Type.DisplayName,
            100, 30,
            string.Empty, "SymplTrace Tag Trigger",
            true, true, false);

        public override bool CreatesInstanceBasedBlocks
        {
            get
            {
                // Tag trigger blocks are not instance-based.
                return false;
            }
        }

        internal override IDesignTimeBlock CreateBlockCore(
            IDesignTimeWorkflowModel model,
            string targetType,
            double modelX,
            double modelY,
            Guid registrationModelIdentifier,
            Guid cloningToken,
            WorkflowScheduleModes scheduleMode,
            Guid id)
        {
            // Each call builds a new block, which stays subscribed to events on the shared
            // provider and repository until it is destroyed.
            return new SymplTraceTagTriggerDesignTimeBlock(model, modelX, modelY, registrationModelIdentifier,
                cloningToken, scheduleMode, id, deviceModelProvider, interfaceRepository, synchronizationTarget);
        }
    }
}
