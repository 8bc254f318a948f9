using System;
using SympholightCore.Content.Workflow;
using SympholightCore.Workflow.Blocks.ContentObject;
using SympholightCore.Workflow.Blocks.Special;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base;
using Torverex.Base.Data;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Xunit;

namespace Sympholight.Tests.Workflow.InOut
{
    /// <summary>
    /// The content object input and output blocks as the program's runtime factories make them, on
    /// the shared bench: the input block writes the value at its data port into a property of a
    /// show's content object (here a sequence's name), the output block sends that property's value
    /// out of its port. The design block carries what the designer adds to these blocks: the
    /// chosen property and the value port.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class ContentObjectInputOutputBlockTests : IDisposable
    {
        private static readonly StringDescriptionPairBlockPropertyDescriptor PropertyChoice = new StringDescriptionPairBlockPropertyDescriptor(
            ModelConstants.InputContentObjectPropertyDescriptorPropertyName, "Property", null, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Property");

        private sealed class ObjectBlockDesign : DesignTimeBlock
        {
            public ObjectBlockDesign(IDesignTimeWorkflowModel owner, IBlockType type, IPortDescriptor valuePort, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
                : base(owner, type, x, y, tab, id, mode, instance)
            {
                AddPorts(CreateDesignTimePorts(new[] { valuePort }));
                AddProperties(CreateDesignTimeProperties(new BlockPropertyDescriptor[] { PropertyChoice }));
            }
        }

        private sealed class ObjectBlockDesignFactory : DesignTimeBlockFactory
        {
            private readonly IPortDescriptor valuePort;

            public ObjectBlockDesignFactory(IBlockType type, IPortDescriptor valuePort) : base(type, null)
            {
                this.valuePort = valuePort;
            }

            public override bool CreatesInstanceBasedBlocks => false;

            internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
            {
                return new ObjectBlockDesign(owner, ManufacturedType, valuePort, x, y, tab, id, mode, instance);
            }
        }

        private readonly DesignTimeContent content = new DesignTimeContent("Show");
        private readonly EngineCore engine;
        private readonly DesignTimeContentObject sequence;

        public ContentObjectInputOutputBlockTests()
        {
            SympholightInitialization.Initialize();
            engine = new EngineCore(content);
            engine.RuntimeContent.Register(new SequenceFactory());
            ContentObjectDataTypeDynamicInstanceSource.Init(content, engine.RuntimeContent);
            sequence = content.CreateObject(Sequence.Type);
            sequence.SetPropertyValue(BaseContentClass.PropertyDisplayName, "Intro");
        }

        public void Dispose()
        {
            ContentObjectDataTypeDynamicInstanceSource.Clear();
        }

        private string RuntimeName(DesignTimeContentObject item = null)
        {
            var running = engine.RuntimeContent.GetInstance((item ?? sequence).ID);
            return (string)running.GetProperty(running.Type.ContentClass.FindPropertyByIdentifier(BaseContentClass.PropertyDisplayName.Identifier)).Value;
        }

        [Fact]
        public void InputBlockWritesTheValueAtItsPortIntoTheChosenProperty()
        {
            var valuePort = new StringPortDescriptor(ModelConstants.ValuePortName, "Value", PortDirection.In);
            using var bench = new BlockTestBench();
            bench.Design.RegisterBlockFactory(new ObjectBlockDesignFactory(InputBlock.Type, valuePort));
            bench.Runtime.RegisterBlockFactory(InputBlockFactory.Instance);
            var sourceDesign = bench.Place(BlockTestBench.SourceType);
            var block = bench.Place(InputBlock.Type);
            block.SetPropertyValue(InputBlock.ContentObjectProperty, sequence);
            block.SetPropertyValue(PropertyChoice, new StringDescriptionPair(BaseContentClass.PropertyDisplayName.Identifier, "Name"));
            Assert.NotNull(sourceDesign.GetPort(BlockTestBench.TextOut).Connect(block.GetPort(valuePort)));

            bench.Running<BlockTestBench.SourceBlock>(sourceDesign).Emit("Finale");

            Assert.True(BlockTestBench.WaitFor(() => RuntimeName() == "Finale"), "the value did not reach the sequence's name");

            // given another object, the block writes into that one, no longer into the first
            var other = content.CreateObject(Sequence.Type);
            other.SetPropertyValue(BaseContentClass.PropertyDisplayName, "Outro");
            block.SetPropertyValue(InputBlock.ContentObjectProperty, other);
            bench.Running<BlockTestBench.SourceBlock>(sourceDesign).Emit("Encore");

            Assert.True(BlockTestBench.WaitFor(() => RuntimeName(other) == "Encore"), "the value did not reach the other sequence's name");
            Assert.Equal("Finale", RuntimeName());

            // an object whose property holds no value yet takes the value too
            var unnamed = content.CreateObject(Sequence.Type);
            block.SetPropertyValue(InputBlock.ContentObjectProperty, unnamed);
            bench.Running<BlockTestBench.SourceBlock>(sourceDesign).Emit("Prelude");

            Assert.True(BlockTestBench.WaitFor(() => RuntimeName(unnamed) == "Prelude"), "the value did not reach the unnamed sequence's name");
        }

        /// <summary>
        /// Without an execution input the output block follows the chosen property live, and
        /// given another object it sends that object's property, no longer the old one's.
        /// </summary>
        [Fact]
        public void OutputBlockSendsTheChosenPropertysValue()
        {
            var valuePort = new StringPortDescriptor(ObjectBlockConstants.InputValuePortName, "Value", PortDirection.Out);
            using var bench = new BlockTestBench();
            bench.Design.RegisterBlockFactory(new ObjectBlockDesignFactory(OutputBlock.Type, valuePort));
            bench.Runtime.RegisterBlockFactory(new OutputBlockRuntimeBlockFactory(engine.RuntimeContent));
            var block = bench.Place(OutputBlock.Type);
            block.SetPropertyValue(OutputBlock.ContentObjectProperty, sequence);
            block.SetPropertyValue(PropertyChoice, new StringDescriptionPair(BaseContentClass.PropertyDisplayName.Identifier, "Name"));
            var output = (RuntimeDataPort)bench.Runtime.FindBlock(block.Id).FindPort(valuePort.Identifier);
            Assert.True(BlockTestBench.WaitFor(() => Equals(output.GetCurrentValue(), "Intro")), "the sequence's name did not go out of the port");

            sequence.SetPropertyValue(BaseContentClass.PropertyDisplayName, "Finale");
            Assert.True(BlockTestBench.WaitFor(() => Equals(output.GetCurrentValue(), "Finale")), "the new name did not go out of the port");

            var other = content.CreateObject(Sequence.Type);
            other.SetPropertyValue(BaseContentClass.PropertyDisplayName, "Outro");
            block.SetPropertyValue(OutputBlock.ContentObjectProperty, other);
            Assert.True(BlockTestBench.WaitFor(() => Equals(output.GetCurrentValue(), "Outro")), "the other sequence's name did not go out of the port");
        }
    }
}
