using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Rdm;
using SympholightCore.Workflow.Blocks.Rdm.Engine;
using SympholightCore.Workflow.Blocks.Rdm.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Sympholight.Tests.Workflow;
using Torverex.Base;
using Torverex.Contracts.Internal.Threading;
using Torverex.Contracts.Rdm;
using Torverex.Controllers.DeviceManagement;
using Torverex.Controllers.Dmx;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.Dmx;
using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model;
using Torverex.DistributedData;
using Xunit;

namespace Sympholight.Tests.Workflow.BlocksNet
{
    /// <summary>
    /// The RDM sender block as a designed workflow runs it: a command arriving at its input goes
    /// out through the program's RDM access to the controllers its target names.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class RdmSenderBlockTests : IDisposable
    {
        private static readonly ObjectPortDescriptor CommandOut = new ObjectPortDescriptor("command", "command", PortDirection.Out);
        private static readonly IBlockType SourceType = new BlockType("test.rdmsource", "Source", false, new IPortDescriptor[] { CommandOut });

        private sealed class SourceBlock : RuntimeBlock
        {
            public SourceBlock(RuntimeWorkflowModel owner, INotifyInitialized notify, Guid id)
                : base(owner, notify, SourceType, id, null, WorkflowScheduleModes.Unspecified, Guid.Empty)
            {
            }

            public void Emit(object value)
            {
                GetPort<object, object>(CommandOut).SetValueFromOwner(this, value);
            }

            protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
            {
                waitingForBlocks = null;
                return true;
            }
        }

        private sealed class SourceFactory : RuntimeBlockFactory
        {
            public SourceFactory() : base(SourceType)
            {
            }

            internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializationTarget, Guid blockId, object configuration, WorkflowScheduleModes scheduleMode, Guid parentId)
            {
                return new SourceBlock(workflowModel, initializationTarget, blockId);
            }
        }

        private sealed class SourceDesignBlock : DesignTimeBlock
        {
            public SourceDesignBlock(IDesignTimeWorkflowModel owner, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
                : base(owner, SourceType, x, y, tab, id, mode, instance)
            {
            }
        }

        private sealed class SourceDesignFactory : DesignTimeBlockFactory
        {
            public SourceDesignFactory() : base(SourceType, null)
            {
            }

            public override bool CreatesInstanceBasedBlocks => false;

            internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
            {
                return new SourceDesignBlock(owner, x, y, tab, id, mode, instance);
            }
        }

        private sealed class CallingThread : ISynchronizationTarget
        {
            public void ExecuteSynchronized(Action action)
            {
                action();
            }
        }

        /// <summary>An RDM controller on the line: it records what it is told to send.</summary>
        private sealed class RecordingController : IRdmController
        {
            public readonly List<IRdmCommand> Sent = new List<IRdmCommand>();

            public Guid Id { get; } = Guid.NewGuid();

            public void Send(IRdmCommand command, IRdmDeviceId deviceId)
            {
                lock (Sent)
                {
                    Sent.Add(command);
                }
            }
        }

        private sealed class ControllersOnTheLine : IRdm
        {
            public readonly RecordingController[] All = { new RecordingController(), new RecordingController() };

            public IEnumerable<IRdmController> Controllers => All;

            public IRdmController GetControllerById(Guid controllerId) => All.FirstOrDefault(c => c.Id == controllerId);

            public IRdmPort GetPortById(Guid controllerId, byte portIndex) => null;
        }

        private sealed class Command : IRdmCommand
        {
            public ushort Pid => 0x1000;

            public bool IsGetCommand => false;

            public byte[] Payload => new byte[] { 1 };
        }

        private readonly WorkflowScheduler scheduler = new WorkflowScheduler();
        private readonly RuntimeWorkflowModel model;
        private readonly ControllersOnTheLine rdm = new ControllersOnTheLine();

        public RdmSenderBlockTests()
        {
            SympholightInitialization.Initialize();
            IoC.BootstrapApplication();
            scheduler.Initialize();
            model = new RuntimeWorkflowModel(scheduler, null);
            model.RegisterBlockFactory(new SourceFactory());
            model.RegisterBlockFactory(new RdmSenderRuntimeBlockFactory(null, rdm));
        }

        public void Dispose()
        {
            model.Clear();
            model.Dispose();
            scheduler.Deinitialize();
            IoC.Dispose();
        }

        private static bool WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > 5000)
                    return false;
                Thread.Sleep(10);
            }
            return true;
        }

        [Fact]
        public void DeviceIdTextKeepsItsWholeDisplayName()
        {
            Assert.True(RdmDeviceIdWrapper.TryParse("Dimmer 3 {0001-00000002/0} ", out var named));
            Assert.Equal("Dimmer 3", named.DisplayName);
            Assert.True(RdmDeviceIdWrapper.TryParse(" {0001-00000002/0} ", out var unnamed));
            Assert.Equal(named, unnamed);
            Assert.True(RdmDeviceIdWrapper.TryParse(named.ToString(), out var again));
            Assert.Equal("Dimmer 3", again.DisplayName);
        }

        [Fact]
        public void ParameterIdTextKeepsItsIndex()
        {
            var sensor = new RdmBlockParameterId(RdmParameterId.SensorValue, "Sensor Value", 3);
            Assert.True(RdmBlockParameterId.TryParse(sensor.ToString(), out var parsed));
            Assert.Equal(3, parsed.Index);
            Assert.Equal(sensor, parsed);
        }

        [Fact]
        public void CommandAtTheInputGoesToEveryController()
        {
            var pool = new InstanceRepositoryPool();
            var configured = new ConfiguredDeviceRepository(pool, new FunctionRepository[0]);
            var systemModel = new SystemModel();
            var devices = new DevicesManager(systemModel, configured, new ManagedLiveDeviceRepository(pool, configured, new FunctionRepository[0]));
            using (var dmxInterfaces = new DmxInterfaceRepository(devices, new FunctionalInterfaceProvider(), new DiscardingDmxInReceiver()))
            using (var rdmManager = new SympholightRdmManager(dmxInterfaces, new RdmModelManager()))
            using (var observer = new WorkflowModelReferenceObserver(systemModel, null))
            {
                var design = new DesignTimeWorkflowModel();
                design.RegisterBlockFactory(new SourceDesignFactory());
                design.RegisterBlockFactory(new A.RdmReceiverBlockFactory(rdmManager, observer, new CallingThread()));
                using (new EngineRuntimeAdapter(design, model))
                {
                    var tab = design.CreateTab("Main").TabIdentifier;
                    var sender = design.CreateDesignTimeBlock(A.RdmSenderBlockType.BlockType, 100, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    var sourceDesign = design.CreateDesignTimeBlock(SourceType, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    Assert.NotNull(sourceDesign.GetPort(CommandOut).Connect(sender.GetPort(A.RdmSenderBlockType.wl)));

                    var command = new Command();
                    ((SourceBlock)model.FindBlock(sourceDesign.Id)).Emit(command);

                    Assert.True(WaitFor(() => rdm.All.All(c => { lock (c.Sent) return c.Sent.Contains(command); })), "the command did not reach every controller");
                }
            }
        }
    }
}
