using System;
using System.Linq;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Endpoints.GlassTouch;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Interfaces.EBus.Topology;
using Xunit;

namespace Sympholight.Tests.Workflow.GlassTouch
{
    /// <summary>
    /// The GlassTouch T6R block as CoreLifetimeManager's designer factory places it on a T6R panel
    /// of the show: its play/pause button and its buttons' LED settings swap the block's ports.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class GlassTouchDesignTimeBlockTests
    {
        [Fact]
        public void ButtonSettingsSwapThePortsOfAT6RBlock()
        {
            var systemModel = new SystemModel();
            var workflow = new DesignTimeWorkflowModel();
            var tab = workflow.CreateTab("Main").TabIdentifier;
            var observer = new WorkflowModelReferenceObserver(systemModel, null);
            observer.Activate();
            using var factory = new GlassTouchT6RDesignTimeBlockFactory(null, observer, new ISystemDeviceType[] { EBusEndpointTypes.TorverexGlasstouchT6R }, workflow, null);
            workflow.RegisterBlockFactory(factory);
            var panel = systemModel.Create(EBusEndpointTypes.TorverexGlasstouchT6R, Guid.NewGuid());
            Assert.Equal(panel.ID.ToString(), Assert.Single(workflow.AvailableTargetInstances[GlassTouchT6RBlock.Type]).Id);

            var block = workflow.CreateDesignTimeBlock(GlassTouchT6RBlock.Type, 0, 0, tab, panel.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            bool Has(IPortDescriptor port) => block.Ports.Any(p => p.Identifier == port.Identifier);
            void Set(string identifier, bool value) => ((IDesignTimeBlockProperty<bool>)block.Properties.Single(p => p.Descriptor.Identifier == identifier)).Value = value;

            // play/pause starts as a toggle button; as a push button it has the push events instead
            Assert.True(Has(GlassTouchT6RBlock.ButtonPlayPauseToggleOn));
            Set(GlassTouchT6RBlock.ButtonPlayPauseIsToggleButton.Identifier, false);
            Assert.False(Has(GlassTouchT6RBlock.ButtonPlayPauseToggleOn) || Has(GlassTouchT6RBlock.ButtonPlayPauseToggleOff));
            Assert.True(new[] { GlassTouchT6RBlock.ButtonPlayPauseShortPush, GlassTouchT6RBlock.ButtonPlayPauseLongPushStart, GlassTouchT6RBlock.ButtonPlayPauseLongPushStop, GlassTouchT6RBlock.ButtonPlayPauseDoublePress }.All(Has));

            // an LED that shows the button's own state needs no LED input; otherwise it is back
            var led2 = GlassTouchBlock.GetLedStateIdentifier("2");
            Set(GlassTouchBlock.GetLedRepresentsInternalButtonStateIdentifier("2"), false);
            Assert.Single(block.Ports, p => p.Identifier == led2);
            Set(GlassTouchBlock.GetLedRepresentsInternalButtonStateIdentifier("2"), true);
            Assert.DoesNotContain(block.Ports, p => p.Identifier == led2);
            Set(GlassTouchBlock.GetLedRepresentsInternalButtonStateIdentifier("2"), false);
            Assert.Single(block.Ports, p => p.Identifier == led2);
        }
    }
}
