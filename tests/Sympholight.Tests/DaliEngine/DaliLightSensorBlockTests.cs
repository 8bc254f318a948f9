using System;
using System.Collections.Generic;
using A;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Model;
using Torverex.Base;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Interfaces.Dali;
using Xunit;

namespace Sympholight.Tests.DaliEngine
{
    /// <summary>
    /// The DALI light sensor block of the designer (factory A.DaliLightSensorDesignTimeBlockFactory, block A.DaliLightSensorDesignTimeBlock, type A.DaliLightSensorBlockDescriptor.Definition): each
    /// DALI light sensor of the system model is offered as its target, and the absolute value output
    /// shows only while the block reports absolute values.
    /// </summary>
    [Collection(Workflow.WorkflowEngineCollection.Name)]
    public class DaliLightSensorBlockTests
    {
        [Fact]
        public void DesignerOffersEachLightSensorAndShowsTheAbsoluteOutputOnlyForAbsoluteValues()
        {
            SympholightInitialization.Initialize();
            var systemModel = new SystemModel();
            var workflow = new DesignTimeWorkflowModel();
            var tab = workflow.CreateTab("Main").TabIdentifier;
            using (var observer = new WorkflowModelReferenceObserver(systemModel, null))
            {
                observer.Activate();
                var sensor = systemModel.Create(DaliOsmInputTypes.DaliLightSensor, Guid.NewGuid());
                sensor.Name = "Window";
                var factory = new DaliLightSensorDesignTimeBlockFactory(null, observer, new ISystemDeviceType[] { DaliOsmInputTypes.DaliLightSensor }, workflow, null);
                try
                {
                    workflow.RegisterBlockFactory(factory);

                    List<TargetInstance> targets;
                    Assert.True(workflow.AvailableTargetInstances.TryGetValue(DaliLightSensorBlockDescriptor.Definition, out targets));
                    var target = Assert.Single(targets);
                    Assert.Equal(sensor.ID.ToString(), target.Id);
                    Assert.Equal("Window", target.DisplayName);

                    var block = workflow.CreateDesignTimeBlock(DaliLightSensorBlockDescriptor.Definition, 0, 0, tab, sensor.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    Assert.IsType<DaliLightSensorDesignTimeBlock>(block);
                    var absolute = (PortHiddenAttribute)block.GetPort(DaliLightSensorBlockDescriptor.ResolutionOutput).GetAttribute(PortHiddenAttribute.AttributeID);

                    block.GetProperty(DaliLightSensorBlockDescriptor.ValueTypeProperty).Value = DaliLightSensorValueType.Absolute;
                    Assert.False(absolute.Hidden);
                    block.GetProperty(DaliLightSensorBlockDescriptor.ValueTypeProperty).Value = DaliLightSensorValueType.Percent;
                    Assert.True(absolute.Hidden);
                }
                finally
                {
                    factory.Dispose();
                }
            }
        }
    }
}
