using System;
using System.Linq;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base;
using Torverex.Base.Data;
using Xunit;

namespace Sympholight.Tests.Workflow
{
    /// <summary>
    /// Blocks bound to a device (a target of their block type): the choice of targets and what
    /// happens to the binding when the device leaves the show and comes back.
    /// </summary>
    public class TargetBasedDesignTimeBlockTests
    {
        private static readonly IBlockType DeviceType = new BlockType("test.device", "Device", false, new IPortDescriptor[0]);

        private sealed class DeviceBlock : TargetBasedDesignTimeBlock
        {
            public DeviceBlock(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
                : base(owner, DeviceType, targetId, x, y, tab, id, mode, instance)
            {
            }
        }

        private sealed class DeviceFactory : DesignTimeBlockFactory
        {
            public DeviceFactory() : base(DeviceType, null)
            {
            }

            public override bool CreatesInstanceBasedBlocks => true;

            internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
            {
                return new DeviceBlock(model, targetId, x, y, tab, id, mode, instance);
            }
        }

        public TargetBasedDesignTimeBlockTests()
        {
            SympholightInitialization.Initialize();
        }

        private static TargetInstance Device(string id, string name)
        {
            return new TargetInstance(id, name, "device", DeviceType, new HierarchyElement("Devices", "Test", 0, 0, name, string.Empty));
        }

        private static DesignTimeWorkflowModel CreateModel(out Guid tab)
        {
            var model = new DesignTimeWorkflowModel();
            model.RegisterBlockFactory(new DeviceFactory());
            tab = model.CreateTab("Main").TabIdentifier;
            model.AddTargetInstance(DeviceType, Device("dev-1", "Lamp 1"));
            model.AddTargetInstance(DeviceType, Device("dev-2", "Lamp 2"));
            return model;
        }

        private static IDesignTimeBlockProperty<StringDescriptionPair> TargetProperty(IDesignTimeBlock block)
        {
            return (IDesignTimeBlockProperty<StringDescriptionPair>)block.Properties.First(p => p.Descriptor == ScriptingBlockPropertyManager.TargetId);
        }

        [Fact]
        public void BlockOffersOnlyFreeDevicesAndShowsItsOwn()
        {
            var model = CreateModel(out var tab);
            var first = model.CreateDesignTimeBlock(DeviceType, 0, 0, tab, "dev-1", Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            var second = model.CreateDesignTimeBlock(DeviceType, 0, 0, tab, "dev-2", Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);

            Assert.Equal("Lamp 1", first.TargetDisplayName);
            Assert.Equal(new[] { "dev-2" }, TargetProperty(second).AvailableValues.Select(v => v.Id).ToArray());
            Assert.Equal(new[] { "dev-1" }, TargetProperty(first).AvailableValues.Select(v => v.Id).ToArray());
        }

        [Fact]
        public void BlockLosesItsDeviceWhenRemovedAndTakesItBackWhenItReturns()
        {
            var model = CreateModel(out var tab);
            var block = model.CreateDesignTimeBlock(DeviceType, 0, 0, tab, "dev-1", Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);

            model.RemoveTargetInstance(DeviceType, "dev-1");
            Assert.Null(block.TargetId);
            Assert.False(block.IsTargetValid);

            model.AddTargetInstance(DeviceType, Device("dev-1", "Lamp 1"));
            Assert.Equal("dev-1", block.TargetId);
            Assert.True(block.IsTargetValid);
        }
    }
}
