using System;
using System.Collections.Generic;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.SymplTrace.Model;
using SympholightCore.Workflow.Model;
using Torverex.Base;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Interfaces.SymplTrace.Topology;
using Xunit;

namespace Sympholight.Tests.Workflow.BlocksMisc
{
    /// <summary>
    /// The SymplTrace device blocks as CoreLifetimeManager registers them: the designer offers each
    /// SymplTrace controller or sensor of the system model as a block target, under the device's
    /// name, and drops it when the device is deleted.
    /// </summary>
    [Collection("Workflow engine")]
    public class SymplTraceBlockTests
    {
        [Fact]
        public void DesignerOffersTheSystemsSymplTraceDevicesOfEachBlockAsTargets()
        {
            SympholightInitialization.Initialize();
            var systemModel = new SystemModel();
            var workflow = new DesignTimeWorkflowModel();
            var tab = workflow.CreateTab("Main").TabIdentifier;
            using (var observer = new WorkflowModelReferenceObserver(systemModel, null))
            {
                observer.Activate();
                var existing = systemModel.Create(SymplTraceDeviceTypes.SymplTraceSensor, Guid.NewGuid());
                existing.Name = "Hall";
                var controllers = new SymplTraceControllerBlockFactory(null, observer, new ISystemDeviceType[] { SymplTraceDeviceTypes.SymplTraceController }, workflow, null);
                var sensors = new SymplTraceSensorBlockFactory(null, observer, new ISystemDeviceType[] { SymplTraceDeviceTypes.SymplTraceSensor }, workflow, null);
                try
                {
                    workflow.RegisterBlockFactory(controllers);
                    workflow.RegisterBlockFactory(sensors);
                    var controller = systemModel.Create(SymplTraceDeviceTypes.SymplTraceController, Guid.NewGuid());
                    controller.Name = "Entrance";

                    List<TargetInstance> targets;
                    Assert.True(workflow.AvailableTargetInstances.TryGetValue(SymplTraceControllerBlock.Type, out targets));
                    Assert.Equal(controller.ID.ToString(), Assert.Single(targets).Id);
                    Assert.True(workflow.AvailableTargetInstances.TryGetValue(SymplTraceSensorBlock.Type, out targets));
                    var sensorTarget = Assert.Single(targets);
                    Assert.Equal(existing.ID.ToString(), sensorTarget.Id);
                    Assert.Equal("Hall", sensorTarget.DisplayName);

                    var block = workflow.CreateDesignTimeBlock(SymplTraceControllerBlock.Type, 0, 0, tab, controller.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    Assert.IsType<SymplTraceControllerDesignTimeBlock>(block);
                    Assert.True(block.IsTargetValid);

                    systemModel.Delete(new[] { controller });
                    Assert.True(!workflow.AvailableTargetInstances.TryGetValue(SymplTraceControllerBlock.Type, out targets) || targets.Count == 0);
                    Assert.False(block.IsTargetValid);
                }
                finally
                {
                    controllers.Dispose();
                    sensors.Dispose();
                }
            }
        }
    }
}
