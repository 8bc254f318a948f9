using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base;
using Xunit;

namespace Sympholight.Tests.Workflow
{
    /// <summary>
    /// A show's workflow as the designer builds it: blocks from the registered factories on a tab,
    /// a connection between their ports, and the saved form written with the show.
    /// </summary>
    public class DesignTimeWorkflowTests
    {
        private static readonly DoublePortDescriptor Out = new DoublePortDescriptor("out", "out", PortDirection.Out);
        private static readonly DoublePortDescriptor In = new DoublePortDescriptor("in", "in", PortDirection.In);
        private static readonly IBlockType PassType = new BlockType("test.pass", "Pass", false, new IPortDescriptor[] { In, Out });

        private sealed class PassBlock : DesignTimeBlock
        {
            public PassBlock(IDesignTimeWorkflowModel owner, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
                : base(owner, PassType, x, y, tab, id, mode, instance)
            {
            }
        }

        private sealed class PassFactory : DesignTimeBlockFactory
        {
            public PassFactory() : base(PassType, null)
            {
            }

            public override bool CreatesInstanceBasedBlocks => false;

            internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string name, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
            {
                return new PassBlock(model, x, y, tab, id, mode, instance);
            }
        }

        public DesignTimeWorkflowTests()
        {
            // As at the program's start: the model logs to the program's log repositories.
            SympholightInitialization.Initialize();
        }

        private static DesignTimeWorkflowModel CreateModel(out IDesignTimeBlock first, out IDesignTimeBlock second)
        {
            var model = new DesignTimeWorkflowModel();
            model.RegisterBlockFactory(new PassFactory());
            var tab = model.CreateTab("Main");
            first = model.CreateDesignTimeBlock(PassType, 10, 20, tab.TabIdentifier, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            second = model.CreateDesignTimeBlock(PassType, 30, 20, tab.TabIdentifier, null, Guid.Empty, WorkflowScheduleModes.Dedicated, Guid.NewGuid());
            return model;
        }

        [Fact]
        public void ConnectedBlocksAreSavedWithTheShowAndReadBack()
        {
            var model = CreateModel(out var first, out var second);
            var connection = first.GetPort(Out).Connect(second.GetPort(In));
            Assert.NotNull(connection);
            Assert.Same(first.GetPort(Out), connection.OutPort);
            Assert.Single(second.GetPort(In).Connections);

            var saved = (PersistentWorkflowModel)new PersistentModelWriter(model).SaveToPersistentModel();
            var serializer = new XmlSerializer(typeof(PersistentWorkflowModel));
            PersistentWorkflowModel loaded;
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, saved);
                using (var reader = new StringReader(writer.ToString()))
                    loaded = (PersistentWorkflowModel)serializer.Deserialize(reader);
            }

            Assert.Equal("Main", loaded.Tabs.Single().Name);
            Assert.Equal(2, loaded.Blocks.Count);
            var savedSecond = loaded.Blocks.Single(b => b.Id == second.Id);
            Assert.Equal(WorkflowScheduleModes.Dedicated, savedSecond.ScheduleMode);
            Assert.Equal(PortMode.Passive, savedSecond.Ports.Single(p => p.Identifier == "in").Mode);
            var savedConnection = loaded.Connections.Single();
            Assert.Equal(first.Id, savedConnection.OutBlockId);
            Assert.Equal("out", savedConnection.OutPortIdentifier);
            Assert.Equal(second.Id, savedConnection.InBlockId);
            Assert.Equal("in", savedConnection.InPortIdentifier);

            // Loading the show builds the same workflow again.
            var reloaded = new DesignTimeWorkflowModel();
            reloaded.RegisterBlockFactory(new PassFactory());
            Assert.True(new PersistentModelReader(reloaded).LoadFromPersistentModel(loaded));
            var reloadedFirst = reloaded.FindBlockByBlockId(first.Id);
            var reloadedSecond = reloaded.FindBlockByBlockId(second.Id);
            Assert.Equal("Main", reloaded.TabList.Single().TabName);
            Assert.Equal(WorkflowScheduleModes.Dedicated, reloadedSecond.ScheduleMode);
            Assert.Same(reloadedFirst.GetPort(Out), reloadedSecond.GetPort(In).Connections.Single().OutPort);
        }

        [Fact]
        public void ConnectionWithAnUnreadableColourKeepsTheConnectionsAfterIt()
        {
            var model = CreateModel(out var first, out var second);
            first.GetPort(Out).Connect(second.GetPort(In));
            second.GetPort(Out).Connect(first.GetPort(In));
            var saved = (PersistentWorkflowModel)new PersistentModelWriter(model).SaveToPersistentModel();
            saved.Connections[0].Color = "#FFF";

            var reloaded = new DesignTimeWorkflowModel();
            reloaded.RegisterBlockFactory(new PassFactory());
            Assert.True(new PersistentModelReader(reloaded).LoadFromPersistentModel(saved));
            Assert.Single(reloaded.FindBlockByBlockId(first.Id).GetPort(In).Connections);
            Assert.Single(reloaded.FindBlockByBlockId(second.Id).GetPort(In).Connections);
        }

        [Fact]
        public void RemovedBlockTakesItsConnectionsAlong()
        {
            var model = CreateModel(out var first, out var second);
            first.GetPort(Out).Connect(second.GetPort(In));

            Assert.True(model.RemoveDesignTimeBlock(first));

            Assert.Empty(second.GetPort(In).Connections);
            Assert.Null(model.FindBlockByBlockId(first.Id));
            var saved = (PersistentWorkflowModel)new PersistentModelWriter(model).SaveToPersistentModel();
            Assert.Empty(saved.Connections);
        }

        [Fact]
        public void TwoOutputsCannotBeConnected()
        {
            var model = CreateModel(out var first, out var second);

            Assert.Null(first.GetPort(Out).Connect(second.GetPort(Out)));
            Assert.Empty(first.GetPort(Out).Connections);
        }

        [Fact]
        public void ConstantBlockTakesThePortsOfItsValuesType()
        {
            var model = new DesignTimeWorkflowModel();
            model.RegisterBlockFactory(A.ConstantDesignTimeBlockFactory.Instance);
            var tab = model.CreateTab("Main");
            var constant = model.CreateDesignTimeBlock(A.ConstantBlockDescriptors.Definition, 0, 0, tab.TabIdentifier, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            Assert.NotNull(constant.GetPort(A.ConstantBlockDescriptors.DoubleOutput));

            var value = (IDesignTimeDataTypeChangable)constant.Properties.Single(p => p.Identifier == "Value");
            value.CurrentDataType = A.Int64BlockDataType.Instance;

            Assert.Null(constant.GetPort(A.ConstantBlockDescriptors.DoubleOutput));
            Assert.NotNull(constant.GetPort(A.ConstantBlockDescriptors.Int64Input));
            Assert.NotNull(constant.GetPort(A.ConstantBlockDescriptors.Int64Output));
        }

        [Fact]
        public void PropertyConvertedToAnotherTypeKeepsItsNumericRange()
        {
            var number = new DoubleBlockPropertyDescriptor("fade", "Fade", 5d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Fade")
                .AddAttributes(new BlockPropertyValueRangeAttribute(2d, 10d));

            Assert.Equal(true, A.BoolBlockDataType.Instance.CreateConvertedDescriptor(number).GetInitialValue());
            Assert.Equal(2L, A.Int64BlockDataType.Instance.CreateConvertedDescriptor(number).GetInitialValue());
            Assert.Equal("2", SympholightCore.Workflow.Model.DataTypes.StringBlockDataType.Instance.CreateConvertedDescriptor(number).GetInitialValue());
        }
    }
}
