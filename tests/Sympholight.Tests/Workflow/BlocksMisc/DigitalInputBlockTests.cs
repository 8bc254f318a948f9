using System;
using System.Linq;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow;
using SympholightCore.Workflow.Blocks.Devices.Engine;
using SympholightCore.Workflow.Blocks.Devices.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base;
using Torverex.Contracts.Internal.Common;
using Torverex.Controllers.DeviceManagement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.DigitalInput;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces;
using Torverex.DistributedData;
using Xunit;

namespace Sympholight.Tests.Workflow.BlocksMisc
{
    /// <summary>
    /// The digital input block as CoreLifetimeManager registers it (the DigitalInputDevice block's
    /// runtime factory): its "Input N" ports follow the digital inputs of its target device.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class DigitalInputBlockTests
    {
        [Fact]
        public void InputPortsFollowTheDigitalInputsOfTheTargetDevice()
        {
            SympholightInitialization.Initialize();
            var pool = new InstanceRepositoryPool();
            var configured = new ConfiguredDeviceRepository(pool, new FunctionRepository[0]);
            var systemModel = new SystemModel();
            var devices = new DevicesManager(systemModel, configured, new ManagedLiveDeviceRepository(pool, configured, new FunctionRepository[0]));
            var workflow = new DesignTimeWorkflowModel();
            var tab = workflow.CreateTab("Main").TabIdentifier;
            var scheduler = new WorkflowScheduler();
            IoC.BootstrapApplication();
            scheduler.Initialize();
            var runtime = new RuntimeWorkflowModel(scheduler, null);
            try
            {
                var repository = new DeviceDesignTimeBlockTests.InputRepository();
                var factory = new DigitalInputRuntimeBlockFactory(devices, workflow, new FunctionalInterfaceProvider(), repository);
                var observer = new WorkflowModelReferenceObserver(systemModel, null);
                observer.Activate();
                workflow.RegisterBlockFactory(new DigitalInputDeviceDesignTimeBlockFactory(devices, observer, new Torverex.Devices.Contracts.Internal.Configuration.Types.ISystemDeviceType[0], workflow, null));
                runtime.RegisterBlockFactory(factory);
                var device = systemModel.Create(Torverex.Devices.Interfaces.Protocols.ENet.Topology.ENetDeviceTypeMappings.FindSystemDeviceType(Torverex.Devices.ENet.Protocol.ENetDeviceType.DmxController, 0), Guid.NewGuid());
                var designed = workflow.CreateDesignTimeBlock(factory.ManufacturedType, 0, 0, tab, device.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);

                var block = Assert.IsType<DigitalInputDeviceSwitchRuntimeBlock>(runtime.Create(factory, null, designed.Id, null, WorkflowScheduleModes.Unspecified, Guid.Empty));
                block.AddPortInternal(new BoolPortDescriptor("Input 2", "Input 2", PortDirection.Out), "Input 2", new IPortAttribute[0]);
                var input2 = block.Ports.OfType<RuntimeDataPort<bool>>().Single(p => p.Identifier == "Input 2");

                var inputs = new DeviceDesignTimeBlockTests.Inputs(device) { Bitmask = 0x2 };
                repository.Add(inputs);
                Assert.True(input2.CurrentValue);
                inputs.Change(1, 0);
                Assert.False(input2.CurrentValue);
            }
            finally
            {
                runtime.Clear();
                runtime.Dispose();
                scheduler.Deinitialize();
                IoC.Dispose();
            }
        }
    }
}
