using System;
using System.Collections.Generic;
using System.Threading;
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
using Torverex.Devices.Contracts.Internal.Interfaces.Dmx;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces;
using Torverex.DistributedData;
using Xunit;

namespace Sympholight.Tests.Workflow.BlocksMisc
{
    /// <summary>
    /// The DMX-in block as CoreLifetimeManager registers it (the DmxDevice block's runtime factory):
    /// it binds to the DMX input of its target device and a frame received there comes out of the
    /// channel port mapped to that DMX port and slot.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class DmxInBlockTests
    {
        /// <summary>The DMX input of a controller of the show (the device).</summary>
        private sealed class DmxInput : IDmxInterface
        {
            public DmxInput(ISystemDevice device) { Device = device; }
            public ISystemDevice Device { get; }
            public ILiveDevice LiveInterface => null;
            public event EventHandler<DmxDataReceivedEventArgs> DmxDataReceived;
            public void Receive(DmxDataReceivedEventArgs frame) => DmxDataReceived?.Invoke(this, frame);
        }

        private sealed class DmxInputs : IDmxInterfaceRepository
        {
            public event EventHandler<ValueEventArgs<IDmxInterface>> InterfaceAdded;
            public event EventHandler<ValueEventArgs<IDmxInterface>> InterfaceRemoved { add { } remove { } }
            public IDmxInterface[] Interfaces { get; private set; } = new IDmxInterface[0];
            public void Add(IDmxInterface dmx)
            {
                Interfaces = new[] { dmx };
                InterfaceAdded?.Invoke(this, new ValueEventArgs<IDmxInterface>(dmx));
            }
            public void Initialize() { }
            public void Dispose() { }
        }

        [Fact]
        public void FrameReceivedByTheTargetDeviceComesOutOfTheMappedChannelPort()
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
                var inputs = new DmxInputs();
                var factory = new DmxDeviceRuntimeBlockFactory(devices, workflow, new FunctionalInterfaceProvider(), inputs);
                var observer = new WorkflowModelReferenceObserver(systemModel, null);
                observer.Activate();
                workflow.RegisterBlockFactory(new DmxDeviceDesignTimeBlockFactory(devices, observer, new Torverex.Devices.Contracts.Internal.Configuration.Types.ISystemDeviceType[0], workflow, null));
                runtime.RegisterBlockFactory(factory);
                var controller = systemModel.Create(Torverex.Devices.Interfaces.Protocols.ENet.Topology.ENetDeviceTypeMappings.FindSystemDeviceType(Torverex.Devices.ENet.Protocol.ENetDeviceType.DmxController, 0), Guid.NewGuid());
                var designed = workflow.CreateDesignTimeBlock(factory.ManufacturedType, 0, 0, tab, controller.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);

                var block = Assert.IsType<DmxInDeviceSwitchRuntimeBlock>(runtime.Create(factory, null, designed.Id, null, WorkflowScheduleModes.Unspecified, Guid.Empty));
                // A channel mapping as the designer adds it: a port, then its DMX port (1-based)
                // and slot offset.
                block.AddPortInternal(new Int64PortDescriptor("Channel", "Channel", PortDirection.Out), "Channel", new IPortAttribute[0]);
                block.AddProperty(new Int64BlockPropertyDescriptor("Port", "Port", 2, WorkflowPropertyAccess.FullAccess, null));
                block.AddProperty(new Int64BlockPropertyDescriptor("Offset", "Offset", 1, WorkflowPropertyAccess.FullAccess, null));
                var channel = (RuntimeDataPort<long>)block.Ports[block.Ports.Count - 1];

                var input = new DmxInput(controller);
                inputs.Add(input);
                // a DMX input sends its frames again and again; the block binds to it on its own
                // schedule
                Assert.True(SpinWait.SpinUntil(() =>
                {
                    input.Receive(new DmxDataReceivedEventArgs(0, 0, new byte[] { 1, 2, 3 }, 3));
                    input.Receive(new DmxDataReceivedEventArgs(1, 0, new byte[] { 10, 20, 30 }, 3));
                    return SpinWait.SpinUntil(() => channel.CurrentValue == 20L, 25);
                }, 5000), "the frame did not come out of the block");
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
