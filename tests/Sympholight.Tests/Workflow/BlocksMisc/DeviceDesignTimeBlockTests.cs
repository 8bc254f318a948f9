using System;
using System.Linq;
using System.Threading;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow;
using SympholightCore.Workflow.Blocks.Devices.Engine;
using SympholightCore.Workflow.Blocks.Devices.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Torverex.Base;
using Torverex.Contracts.Internal.Common;
using Torverex.Controllers.DeviceManagement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.DigitalInput;
using Torverex.Devices.Contracts.Internal.Interfaces.Dmx;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.DistributedData;
using Xunit;

namespace Sympholight.Tests.Workflow.BlocksMisc
{
    /// <summary>
    /// The DmxDevice and DigitalInputDevice blocks as CoreLifetimeManager registers them (design
    /// and runtime factory): a block placed in the designer on a device of the show has its
    /// channel/input ports, and a value the device reports comes out of them through the engine
    /// adapter's runtime block.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class DeviceDesignTimeBlockTests
    {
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

        /// <summary>The digital inputs of a device of the show.</summary>
        internal sealed class Inputs : IDigitalInputInterface
        {
            public Inputs(ISystemDevice device) { Device = device; }
            public ISystemDevice Device { get; }
            public ILiveDevice LiveInterface => null;
            public int InputCount => 3;
            public int Bitmask { get; set; }
            public event EventHandler<DigitalInputChangedEventArgs> DigitalInputChanged;
            public void Change(int index, int value) => DigitalInputChanged?.Invoke(this, new DigitalInputChangedEventArgs(index, value));
        }

        internal sealed class InputRepository : IDigitalInputInterfaceRepository
        {
            public event EventHandler<ValueEventArgs<IDigitalInputInterface>> InterfaceAdded;
            public event EventHandler<ValueEventArgs<IDigitalInputInterface>> InterfaceRemoved { add { } remove { } }
            public IDigitalInputInterface[] Interfaces { get; private set; } = new IDigitalInputInterface[0];
            public void Add(IDigitalInputInterface found)
            {
                Interfaces = new[] { found };
                InterfaceAdded?.Invoke(this, new ValueEventArgs<IDigitalInputInterface>(found));
            }
            public void Dispose() { }
        }

        private static void Run(Action<SystemModel, DevicesManager, DesignTimeWorkflowModel, Guid, RuntimeWorkflowModel> test)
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
                test(systemModel, devices, workflow, tab, runtime);
            }
            finally
            {
                runtime.Clear();
                runtime.Dispose();
                scheduler.Deinitialize();
                IoC.Dispose();
            }
        }

        [Fact]
        public void DmxDeviceBlockHasChannelPortsAndTheMappedSlotComesOut()
        {
            Run((systemModel, devices, workflow, tab, runtime) =>
            {
                var inputs = new DmxInputs();
                var observer = new WorkflowModelReferenceObserver(systemModel, null);
                observer.Activate();
                workflow.RegisterBlockFactory(new DmxDeviceDesignTimeBlockFactory(devices, observer, new ISystemDeviceType[] { SymplNodeTypes.SymplDmx }, workflow, null));
                runtime.RegisterBlockFactory(new DmxDeviceRuntimeBlockFactory(devices, workflow, new FunctionalInterfaceProvider(), inputs));
                var device = systemModel.Create(SymplNodeTypes.SymplDmx, Guid.NewGuid());
                systemModel.Create(SymplNodeTypes.SymplInput, Guid.NewGuid());
                // Only the DMX device of the show is offered as the block's target.
                Assert.Equal(device.ID.ToString(), Assert.Single(workflow.AvailableTargetInstances[DmxDeviceDesignTimeBlock.Type]).Id);

                using (new EngineRuntimeAdapter(workflow, runtime, true))
                {
                    var designed = workflow.CreateDesignTimeBlock(DmxDeviceDesignTimeBlock.Type, 0, 0, tab, device.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    ((IDesignTimeBlockProperty<long>)designed.Properties.Single(p => p.Descriptor == DmxDeviceDesignTimeBlock.ChannelCountProperty)).Value = 2;
                    Assert.Equal(new[] { "Channel 1", "Channel 2" }, designed.Ports.Select(p => p.Identifier).ToArray());
                    // Channel 2 takes slot 1 of the device's DMX port 2.
                    ((IDesignTimeBlockProperty<long>)designed.Properties.Single(p => p.Descriptor.Identifier == "DmxPort2")).Value = 2;

                    var running = Assert.IsType<DmxInDeviceSwitchRuntimeBlock>(runtime.FindBlock(designed.Id));
                    var channel2 = (RuntimeDataPort<long>)running.Ports.Single(p => p.Identifier == "Channel 2");
                    var input = new DmxInput(device);
                    inputs.Add(input);
                    // a DMX input sends its frames again and again
                    Assert.True(SpinWait.SpinUntil(() =>
                    {
                        input.Receive(new DmxDataReceivedEventArgs(1, 0, new byte[] { 10, 20, 30 }, 3));
                        return SpinWait.SpinUntil(() => channel2.CurrentValue == 20L, 25);
                    }, 5000), "the frame did not come out of the channel port");
                }
            });
        }

        [Fact]
        public void DigitalInputDeviceBlockHasInputPortsThatFollowTheDevice()
        {
            Run((systemModel, devices, workflow, tab, runtime) =>
            {
                var repository = new InputRepository();
                var observer = new WorkflowModelReferenceObserver(systemModel, null);
                observer.Activate();
                workflow.RegisterBlockFactory(new DigitalInputDeviceDesignTimeBlockFactory(devices, observer, new ISystemDeviceType[] { SymplNodeTypes.SymplInput }, workflow, null));
                runtime.RegisterBlockFactory(new DigitalInputRuntimeBlockFactory(devices, workflow, new FunctionalInterfaceProvider(), repository));
                var device = systemModel.Create(SymplNodeTypes.SymplInput, Guid.NewGuid());

                using (new EngineRuntimeAdapter(workflow, runtime, true))
                {
                    var designed = workflow.CreateDesignTimeBlock(DigitalInputDeviceDesignTimeBlock.Type, 0, 0, tab, device.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    ((IDesignTimeBlockProperty<long>)designed.Properties.Single(p => p.Descriptor == DigitalInputDeviceDesignTimeBlock.InputCountProperty)).Value = 3;
                    Assert.Equal(new[] { "Input 1", "Input 2", "Input 3" }, designed.Ports.Select(p => p.Identifier).ToArray());

                    var running = Assert.IsType<DigitalInputDeviceSwitchRuntimeBlock>(runtime.FindBlock(designed.Id));
                    var input3 = (RuntimeDataPort<bool>)running.Ports.Single(p => p.Identifier == "Input 3");
                    var inputs = new Inputs(device);
                    repository.Add(inputs);
                    inputs.Change(2, 1);

                    Assert.True(SpinWait.SpinUntil(() => input3.CurrentValue, 5000), "the input did not come out of the block");
                }
            });
        }
    }
}
