using System;
using System.Linq;
using A;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Devices.Model;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base;
using Torverex.Controllers.DeviceManagement;
using Torverex.Devices.Configuration;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.EBus;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.EBus.Topology;
using Torverex.DistributedData;
using Xunit;

namespace Sympholight.Tests.Workflow.GlassTouch
{
    /// <summary>
    /// GlassTouch blocks placed with their designer factories on a panel of the show and built by the engine adapter with their runtime factories,
    /// driven by a panel on the bus.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class GlassTouchRuntimeBlockTests
    {
        /// <summary>A GlassTouch panel on the bus: raises its keys and records the LEDs it is sent.</summary>
        private sealed class Panel : ILiveDevice, IEBusEndpoint
        {
            public string Name => "T6 panel";
            public LiveDeviceType DeviceType => LiveDeviceType.Unknown;
            public bool IsOnline => true;
            public bool IsAvailable => true;
            public IDeviceConfiguration DeviceConfiguration => null;
            public bool IsDeviceNotificationEnabled { get; set; }
            public event EventHandler IsOnlineChanged { add { } remove { } }
            public event EventHandler IsAvailableChanged { add { } remove { } }
            public event EventHandler NameChanged { add { } remove { } }
            public string GetIdentifierString() => "panel-1";
            public event EventHandler<EBusEndpointEventArgs> KeyPressed;
            public event EventHandler<EBusEndpointEventArgs> KeyReleased;
            public event EventHandler<EBusEndpointEventArgs> JogModified;
            public event EventHandler<EBusEndpointEventArgs> InfraredReceived;
            public EBusLedState[] Leds;
            public void SetLedState(EBusLedState[] ledStates) => Leds = (EBusLedState[])ledStates.Clone();
            public void Press(uint keyBit) => KeyPressed?.Invoke(this, new EBusEndpointEventArgs(keyBit));
            public void Release(uint keyBit) => KeyReleased?.Invoke(this, new EBusEndpointEventArgs(keyBit));
            public void Jog(uint data) => JogModified?.Invoke(this, new EBusEndpointEventArgs(data));
            public void Infrared(uint data) => InfraredReceived?.Invoke(this, new EBusEndpointEventArgs(data));
        }

        private static void Run(Action<SystemModel, DevicesManager, DesignTimeWorkflowModel, Guid, RuntimeWorkflowModel, WorkflowModelReferenceObserver> test)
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
            var observer = new WorkflowModelReferenceObserver(systemModel, null);
            observer.Activate();
            try
            {
                using (new EngineRuntimeAdapter(workflow, runtime, true))
                {
                    test(systemModel, devices, workflow, tab, runtime, observer);
                }
            }
            finally
            {
                runtime.Clear();
                runtime.Dispose();
                scheduler.Deinitialize();
                IoC.Dispose();
            }
        }

        /// <summary>
        /// The IR interface block in configuration mode reports a command the panel receives (device
        /// code 7, command 42, bytes as the bus sends them) instead of firing an output.
        /// </summary>
        [Fact]
        public void AnIrInterfaceBlockInConfigurationModeReportsAReceivedCommand()
        {
            Run((systemModel, devices, workflow, tab, runtime, observer) =>
            {
                workflow.RegisterBlockFactory(new SympholightCore.Internal.InfraredInterfaceBlocksToolboxItem(devices, observer, new ISystemDeviceType[] { EBusEndpointTypes.TorverexGlasstouchT6 }, workflow, null));
                runtime.RegisterBlockFactory(new SympholightCore.Workflow.Blocks.Endpoints.Engine.GlassTouchInfraredRuntimeBlockFactory(devices, workflow, new FunctionalInterfaceProvider()));
                var device = systemModel.Create(EBusEndpointTypes.TorverexGlasstouchT6, Guid.NewGuid());
                var designed = workflow.CreateDesignTimeBlock(GlassTouchInfraredBlock.Type, 0, 0, tab, device.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                ((IDesignTimeBlockProperty<bool>)designed.Properties.Single(p => p.Descriptor == GlassTouchInfraredBlock.ConfigurationModeEnabled)).Value = true;
                var running = Assert.IsType<SympholightCore.Workflow.Blocks.Endpoints.GlassTouchInfraredBlock>(runtime.FindBlock(designed.Id));
                SympholightCore.Workflow.Blocks.Endpoints.Engine.InfraredCommand received = null;
                running.InfraredCommandReceived += (sender, e) => received = e.Command;
                var panel = new Panel();
                devices.AddLiveDevice(panel, EBusEndpointTypes.TorverexGlasstouchT6);
                Assert.True(devices.MatchLiveDeviceToSystemDevice(devices.GetInterfaces().Single(d => d.LiveDevice == panel), device));

                uint data = (1u << 20) | (7u << 14) | (42u << 8);
                panel.Infrared(BitConverter.ToUInt32(Enumerable.Reverse(BitConverter.GetBytes(data)).ToArray(), 0));

                Assert.NotNull(received);
                Assert.Equal((byte)7, received.DeviceCode);
                Assert.Equal((byte)42, received.Command);
            });
        }

        /// <summary>
        /// Runs the test with a six-button panel block whose device is matched to a found panel.
        /// </summary>
        private static void RunWithMatchedPanel(Action<IDesignTimeBlock, GlassTouch6ButtonRuntimeBlock, Panel> test)
        {
            Run((systemModel, devices, workflow, tab, runtime, observer) =>
            {
                workflow.RegisterBlockFactory(new GlasstouchT6DesignTimeBlockFactory(devices, observer, new ISystemDeviceType[] { EBusEndpointTypes.TorverexGlasstouchT6 }, workflow, null));
                runtime.RegisterBlockFactory(new GlassTouchT6BlockFactory(devices, workflow, new FunctionalInterfaceProvider()));
                var device = systemModel.Create(EBusEndpointTypes.TorverexGlasstouchT6, Guid.NewGuid());
                var designed = workflow.CreateDesignTimeBlock(GlassTouchT6Block.Type, 0, 0, tab, device.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                var running = Assert.IsType<GlassTouch6ButtonRuntimeBlock>(runtime.FindBlock(designed.Id));
                var panel = new Panel();
                devices.AddLiveDevice(panel, EBusEndpointTypes.TorverexGlasstouchT6);
                Assert.True(devices.MatchLiveDeviceToSystemDevice(devices.GetInterfaces().Single(d => d.LiveDevice == panel), device));
                test(designed, running, panel);
            });
        }

        /// <summary>
        /// Once the panel is found on the bus and matched to the show's device, a key pressed on it
        /// (key bit 0x04: button 2) sets the button's is-pressed output and lights its LED.
        /// </summary>
        [Fact]
        public void AKeyPressedOnThePanelSetsItsButtonAndLed()
        {
            RunWithMatchedPanel((designed, running, panel) =>
            {
                Assert.Same(panel, running.SourceDevice.LiveDevice);

                panel.Press(0x04);

                Assert.True(((RuntimeDataPort<bool>)running.Ports.Single(p => p.Identifier == GlassTouchBlock.GetButtonIsPressedIdentifier("2"))).CurrentValue);
                Assert.Equal(EBusLedState.On, panel.Leds[2]);
            });
        }

        /// <summary>
        /// With its double-press output shown, a key pressed twice quickly (a double press) and then
        /// let go no longer reads as pressed.
        /// </summary>
        [Fact]
        public void AKeyReleasedAfterADoublePressIsNoLongerPressed()
        {
            RunWithMatchedPanel((designed, running, panel) =>
            {
                var isPressed = (RuntimeDataPort<bool>)running.Ports.Single(p => p.Identifier == GlassTouchBlock.GetButtonIsPressedIdentifier("2"));
                ((PortHiddenAttribute)designed.Ports.Single(p => p.Identifier == GlassTouchBlock.GetButtonDoublePressIdentifier("2")).GetAttribute(PortHiddenAttribute.AttributeID)).Hidden = false;

                foreach (var step in new Action[] { () => panel.Press(0x04), () => panel.Release(0x04), () => panel.Press(0x04) })
                {
                    step();
                    System.Threading.Thread.Sleep(50);
                }
                Assert.True(isPressed.CurrentValue);
                panel.Release(0x04);

                Assert.False(isPressed.CurrentValue);
            });
        }

        /// <summary>
        /// The T6R's jog wheel (bit 0x80: in jog mode, low 7 bits: its position 0 to 127) gives its
        /// position in percent, the change since the last event and the absolute value summed up.
        /// </summary>
        [Fact]
        public void TheJogWheelOfAT6RPanelMovesItsJogOutputs()
        {
            Run((systemModel, devices, workflow, tab, runtime, observer) =>
            {
                workflow.RegisterBlockFactory(new SympholightCore.Workflow.Blocks.Endpoints.GlassTouch.GlassTouchT6RDesignTimeBlockFactory(devices, observer, new ISystemDeviceType[] { EBusEndpointTypes.TorverexGlasstouchT6R }, workflow, null));
                runtime.RegisterBlockFactory(new GlassTouchT6RBlockFactory(devices, workflow, new FunctionalInterfaceProvider()));
                var device = systemModel.Create(EBusEndpointTypes.TorverexGlasstouchT6R, Guid.NewGuid());
                var designed = workflow.CreateDesignTimeBlock(GlassTouchT6RBlock.Type, 0, 0, tab, device.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                var running = runtime.FindBlock(designed.Id);
                var panel = new Panel();
                devices.AddLiveDevice(panel, EBusEndpointTypes.TorverexGlasstouchT6R);
                Assert.True(devices.MatchLiveDeviceToSystemDevice(devices.GetInterfaces().Single(d => d.LiveDevice == panel), device));
                double Value(IPortDescriptor port) => ((RuntimeDataPort<double>)running.Ports.Single(p => p.Identifier == port.Identifier)).CurrentValue;

                panel.Jog(0x80 | 0x40);
                panel.Jog(0x80 | 0x50);

                Assert.Equal(80 / 127.0 * 100.0, Value(GlassTouchT6RBlock.PortJogPosition), 6);
                Assert.Equal(16 / 127.0 * 100.0, Value(GlassTouchT6RBlock.PortJogIncrementRelative), 6);
                Assert.Equal(16 / 127.0 * 100.0, Value(GlassTouchT6RBlock.PortJogIncrementAbsolute), 6);
            });
        }
    }
}
