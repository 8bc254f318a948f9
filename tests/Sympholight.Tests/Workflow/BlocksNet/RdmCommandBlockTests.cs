using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Rdm.Engine;
using SympholightCore.Workflow.Blocks.Rdm.PersistentCommand;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Sympholight.Tests.Workflow;
using Torverex.Base;
using Torverex.Base.Data;
using Torverex.Contracts.Internal.RdmCommand;
using Torverex.Contracts.Internal.Threading;
using Torverex.Contracts.Rdm;
using Torverex.Controllers.DeviceManagement;
using Torverex.Controllers.Dmx;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.Dmx;
using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm.Model;
using Torverex.DistributedData;
using Xunit;

namespace Sympholight.Tests.Workflow.BlocksNet
{
    /// <summary>
    /// The RDM command block as a workflow runs it: it builds the command of the template its
    /// properties choose from the program's template libraries and hands it to the RDM sender,
    /// which sends it to the controllers.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class RdmCommandBlockTests : IDisposable
    {
        /// <summary>
        /// The command block as the designer holds it, with a library and command chosen (its own
        /// design-time block stops on the hidden default library id).
        /// </summary>
        private sealed class CommandDesignBlock : DesignTimeBlock
        {
            public CommandDesignBlock(IDesignTimeWorkflowModel owner, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance, GuidDescriptionPair library, GuidDescriptionPair command)
                : base(owner, RdmPersistentCommandBlockDescriptors.ManufacturedBlockType, x, y, tab, id, mode, instance)
            {
                SetPropertyValue(RdmPersistentCommandBlockDescriptors.CommandLibraryDescriptor, library);
                SetPropertyValue(RdmPersistentCommandBlockDescriptors.CommandDescriptor, command);
            }
        }

        private sealed class CommandDesignFactory : DesignTimeBlockFactory
        {
            private readonly GuidDescriptionPair library;
            private readonly GuidDescriptionPair command;

            public CommandDesignFactory(GuidDescriptionPair library, GuidDescriptionPair command) : base(RdmPersistentCommandBlockDescriptors.ManufacturedBlockType, null)
            {
                this.library = library;
                this.command = command;
            }

            public override bool CreatesInstanceBasedBlocks => false;

            internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
            {
                return new CommandDesignBlock(owner, x, y, tab, id, mode, instance, library, command);
            }
        }

        private sealed class CallingThread : ISynchronizationTarget
        {
            public void ExecuteSynchronized(Action action)
            {
                action();
            }
        }

        private sealed class OneLibrary : IRdmCommandTemplateLibraryReader
        {
            public readonly RdmCommandTemplateLibrary Library = new RdmCommandTemplateLibrary { Id = Guid.NewGuid(), DisplayName = "Stage" };

            public IList<IRdmCommandTemplateLibrary> ImportTemplateLibraries() => new List<IRdmCommandTemplateLibrary> { Library };
        }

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
            public readonly RecordingController[] All = { new RecordingController() };

            public IEnumerable<IRdmController> Controllers => All;

            public IRdmController GetControllerById(Guid controllerId) => All.FirstOrDefault(c => c.Id == controllerId);

            public IRdmPort GetPortById(Guid controllerId, byte portIndex) => null;
        }

        private readonly WorkflowScheduler scheduler = new WorkflowScheduler();
        private readonly RuntimeWorkflowModel model;
        private readonly ControllersOnTheLine rdm = new ControllersOnTheLine();
        private readonly OneLibrary reader = new OneLibrary();

        public RdmCommandBlockTests()
        {
            SympholightInitialization.Initialize();
            IoC.BootstrapApplication();
            scheduler.Initialize();
            model = new RuntimeWorkflowModel(scheduler, null);
            var libraries = new A.RdmCommandTemplateLibraryManager(reader);
            reader.Library.AddCommandTemplate(new RdmCommandTemplate { Id = Guid.NewGuid(), Pid = 0x0082, CommandClass = RdmCommandClass.Get, DisplayName = "Label", Description = "Device label" });
            libraries.LoadPersistentLibraries();
            model.RegisterBlockFactory(new RdmPersistentCommandBlockFactory(libraries));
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
        public void TheChosenTemplateGoesOutAsACommandThroughTheSender()
        {
            var pool = new InstanceRepositoryPool();
            var configured = new ConfiguredDeviceRepository(pool, new FunctionRepository[0]);
            var systemModel = new SystemModel();
            var devices = new DevicesManager(systemModel, configured, new ManagedLiveDeviceRepository(pool, configured, new FunctionRepository[0]));
            using (var dmxInterfaces = new DmxInterfaceRepository(devices, new FunctionalInterfaceProvider(), new DiscardingDmxInReceiver()))
            using (var rdmManager = new SympholightRdmManager(dmxInterfaces, new RdmModelManager()))
            using (var observer = new WorkflowModelReferenceObserver(systemModel, null))
            {
                var template = reader.Library.Commands.Single();
                var design = new DesignTimeWorkflowModel();
                design.RegisterBlockFactory(new CommandDesignFactory(new GuidDescriptionPair(reader.Library.Id, "Stage"), new GuidDescriptionPair(template.Id, "Label")));
                design.RegisterBlockFactory(new A.RdmReceiverBlockFactory(rdmManager, observer, new CallingThread()));
                using (new EngineRuntimeAdapter(design, model))
                {
                    var tab = design.CreateTab("Main").TabIdentifier;
                    var sender = design.CreateDesignTimeBlock(A.RdmSenderBlockType.BlockType, 100, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    var command = design.CreateDesignTimeBlock(RdmPersistentCommandBlockDescriptors.ManufacturedBlockType, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    Assert.NotNull(command.GetPort(RdmPersistentCommandBlockDescriptors.ResponseDescriptor).Connect(sender.GetPort(A.RdmSenderBlockType.wl)));

                    Assert.True(model.ScheduleBlock(model.FindBlock(command.Id)));

                    var controller = rdm.All[0];
                    Assert.True(WaitFor(() => { lock (controller.Sent) return controller.Sent.Count > 0; }), "no command reached the controller");
                    var sent = controller.Sent[0];
                    Assert.Equal((ushort)0x0082, sent.Pid);
                    Assert.True(sent.IsGetCommand);
                    Assert.Empty(sent.Payload);
                }
            }
        }
    }
}
