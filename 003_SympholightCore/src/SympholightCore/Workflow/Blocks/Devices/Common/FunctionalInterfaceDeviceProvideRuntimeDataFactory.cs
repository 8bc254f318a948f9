/*
 * Base for factories of functional-interface device blocks. Its constructor rejects a null devices
 * manager, design-time workflow model or functional interface provider, and keeps all three in
 * protected fields for derived factories.
 */
using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces;

namespace SympholightCore.Workflow.Blocks.Devices.Common
{
    /// <summary>
    /// Hilfselement für funktionale Interfaces
    /// </summary>
    abstract class FunctionalInterfaceDeviceProvideRuntimeDataFactory : RuntimeBlockFactory
    {
        protected readonly DevicesManager _devicesManager;
        protected readonly IDesignTimeWorkflowModel _designTimeWorkflowModel;
        protected readonly FunctionalInterfaceProvider _functionalInterfaceProvider;

        protected FunctionalInterfaceDeviceProvideRuntimeDataFactory(IBlockType designTimeBlockType, DevicesManager devicesManager,
            IDesignTimeWorkflowModel designTimeWorkflowModel, FunctionalInterfaceProvider functionalInterfaceProvider) : base(designTimeBlockType)
        {
            // A missing dependency throws ArgumentException, not ArgumentNullException, with a
            // message from Locale; the checks run in this order, so the first null argument found
            // decides the message.
            if (devicesManager == null)
                throw new ArgumentException(Locale.WORKFLOW_NULL_DEVICES_MANAGER);
            if (designTimeWorkflowModel == null)
                throw new ArgumentException(Locale.NULL_DESIGN_TIME_BLOCK);
            if (functionalInterfaceProvider == null)
                throw new ArgumentException(Locale.WORKFLOW_NULL_DEVICE_REPOSITORY);
            _devicesManager = devicesManager;
            _designTimeWorkflowModel = designTimeWorkflowModel;
            _functionalInterfaceProvider = functionalInterfaceProvider;
        }
    }
}
