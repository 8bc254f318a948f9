using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.SymplTrace;
using SympholightCore.Workflow.Blocks.SymplTrace.Engine;
using SympholightCore.Workflow.Blocks.SymplTrace.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Torverex.Base;
using Torverex.Contracts.Internal.Common;
using Torverex.Controllers.DeviceManagement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Contracts.Internal.Interfaces.SymplTrace;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.SymplTrace.Topology;
using Torverex.DistributedData;
using Xunit;

namespace Sympholight.Tests.Workflow.BlocksMisc
{
    /// <summary>
    /// The SymplTrace controller block's runtime side as CoreLifetimeManager registers it: it binds
    /// to the controller interface of its target device when the device reports it, asks it for
    /// its readings, and a tag detection it reports comes out of the proximity port.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class SymplTraceControllerBlockTests
    {
        /// <summary>The SymplTrace controller of a device of the show (the device).</summary>
        private sealed class Controller : ISymplTraceController
        {
            public Controller(ISystemDevice device) { Device = device; }
            public ISystemDevice Device { get; }
            public ILiveDevice LiveInterface => null;
            public int ReadingRequests;
            public event EventHandler<ValueEventArgs<SymplTraceSensorData>> SensorDataTransmitted { add { } remove { } }
            public event EventHandler<ValueEventArgs<JObject>> TrackingTagDetectionTransmitted;
            public void UpdateAllSensorData() => ReadingRequests++;
            public void SetLightValue(double value) { }
            public void SetRelayState(RelayState state) { }
            public void Detect(JObject detection) => TrackingTagDetectionTransmitted?.Invoke(this, new ValueEventArgs<JObject>(detection));
        }

        private sealed class SymplTraceInterfaces : IFunctionalInterfaceRepository<ISymplTraceInterface>
        {
            public event EventHandler<ValueEventArgs<ISymplTraceInterface>> InterfaceAdded;
            public event EventHandler<ValueEventArgs<ISymplTraceInterface>> InterfaceRemoved { add { } remove { } }
            public ISymplTraceInterface[] Interfaces { get; private set; } = new ISymplTraceInterface[0];
            public void Add(ISymplTraceInterface found)
            {
                Interfaces = new[] { found };
                InterfaceAdded?.Invoke(this, new ValueEventArgs<ISymplTraceInterface>(found));
            }
        }

        [Fact]
        public void TagDetectionOfTheTargetControllerComesOutOfTheProximityPort()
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
            using (var observer = new WorkflowModelReferenceObserver(systemModel, null))
            {
                var designer = new SymplTraceControllerBlockFactory(null, observer, new ISystemDeviceType[] { SymplTraceDeviceTypes.SymplTraceController }, workflow, null);
                try
                {
                    observer.Activate();
                    workflow.RegisterBlockFactory(designer);
                    var interfaces = new SymplTraceInterfaces();
                    var factory = new SymplTraceControllerRuntimeBlockFactory(devices, workflow, new FunctionalInterfaceProvider(), interfaces);
                    runtime.RegisterBlockFactory(factory);
                    var device = systemModel.Create(SymplTraceDeviceTypes.SymplTraceController, Guid.NewGuid());
                    var designed = workflow.CreateDesignTimeBlock(SymplTraceControllerBlock.Type, 0, 0, tab, device.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    var block = Assert.IsType<SymplTraceControllerRuntimeBlock>(runtime.Create(factory, null, designed.Id, null, WorkflowScheduleModes.Unspecified, Guid.Empty));

                    var controller = new Controller(device);
                    interfaces.Add(controller);
                    Assert.Equal(1, controller.ReadingRequests);
                    controller.Detect(new JObject { ["type"] = "tags", ["data"] = 0.75 });

                    var proximity = block.Ports.OfType<RuntimeDataPort<double>>().Single(p => p.PortDescriptor == SymplTraceControllerBlock.PortProximitySensor);
                    Assert.Equal(0.75, proximity.CurrentValue);
                }
                finally
                {
                    designer.Dispose();
                    runtime.Clear();
                    runtime.Dispose();
                    scheduler.Deinitialize();
                    IoC.Dispose();
                }
            }
        }
    }
}
