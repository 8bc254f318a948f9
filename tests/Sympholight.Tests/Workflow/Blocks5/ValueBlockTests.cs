using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SympholightCore.Workflow.Blocks.Data.Logic;
using SympholightCore.Workflow.Blocks.Math;
using SympholightCore.Workflow.Blocks.Math.Runtime;
using SympholightCore.Workflow.Blocks.Misc.Engine;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Blocks.Misc.Runtime;
using SympholightCore.Workflow.Blocks.Utility.Model;
using DivideBlockType = SympholightCore.Workflow.Blocks.Math.Model.DivideBlock;
using DivideBlockDescriptor = SympholightCore.Workflow.Blocks.Math.Model.DivideBlockDescriptor;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base;
using Xunit;

namespace Sympholight.Tests.Workflow.Blocks5
{
    /// <summary>
    /// The value-from-switch, NOT, divide, multiply and pulse generator blocks as the program's factories make them,
    /// mirrored by the program's adapter from the designer into the runtime: a test source block
    /// sets a switch or a number, as a sensor block would, and the block's output follows; a test
    /// sink block counts the events it receives.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class ValueBlockTests : IDisposable
    {
        private static readonly BoolPortDescriptor SwitchOut = new BoolPortDescriptor("switch", "switch", PortDirection.Out);
        private static readonly DoublePortDescriptor ValueOut = new DoublePortDescriptor("value", "value", PortDirection.Out);
        private static readonly IBlockType SourceType = new BlockType("test.blocks5source", "Source", false, new IPortDescriptor[] { SwitchOut, ValueOut });

        /// <summary>A block whose output the test sets, as a sensor block would.</summary>
        private sealed class SourceBlock : RuntimeBlock
        {
            public SourceBlock(RuntimeWorkflowModel owner, INotifyInitialized notify, Guid id, object designBlock, WorkflowScheduleModes mode, Guid instance)
                : base(owner, notify, SourceType, id, designBlock, mode, instance)
            {
            }

            public void Emit(bool value)
            {
                GetPort<bool, bool>(SwitchOut).SetValueFromOwner(this, value);
            }

            public void Emit(double value)
            {
                GetPort<double, double>(ValueOut).SetValueFromOwner(this, value);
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

            internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized notify, Guid id, object designBlock, WorkflowScheduleModes mode, Guid instance)
            {
                return new SourceBlock(model, notify, id, designBlock, mode, instance);
            }
        }

        private static readonly EventInPortDescriptor EventIn = new EventInPortDescriptor("in", "in");
        private static readonly IBlockType SinkType = new BlockType("test.blocks5sink", "Sink", false, new IPortDescriptor[] { EventIn });

        /// <summary>A block that counts the events it receives.</summary>
        private sealed class SinkBlock : RuntimeBlock
        {
            public int Events;

            public SinkBlock(RuntimeWorkflowModel owner, INotifyInitialized notify, Guid id, object designBlock, WorkflowScheduleModes mode, Guid instance)
                : base(owner, notify, SinkType, id, designBlock, mode, instance)
            {
            }

            protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
            {
                waitingForBlocks = null;
                if (initiatorDescriptor == EventIn)
                    Interlocked.Increment(ref Events);
                return true;
            }
        }

        private sealed class SinkFactory : RuntimeBlockFactory
        {
            public SinkFactory() : base(SinkType)
            {
            }

            internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized notify, Guid id, object designBlock, WorkflowScheduleModes mode, Guid instance)
            {
                return new SinkBlock(model, notify, id, designBlock, mode, instance);
            }
        }

        /// <summary>Designer side of the blocks (the program registers only the block's runtime factory).</summary>
        private sealed class DesignBlock : DesignTimeBlock
        {
            public DesignBlock(IDesignTimeWorkflowModel owner, IBlockType type, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
                : base(owner, type, x, y, tab, id, mode, instance)
            {
            }
        }

        private sealed class DesignFactory : DesignTimeBlockFactory
        {
            public DesignFactory(IBlockType type) : base(type, null)
            {
            }

            public override bool CreatesInstanceBasedBlocks => false;

            internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
            {
                return new DesignBlock(owner, ManufacturedType, x, y, tab, id, mode, instance);
            }
        }

        private readonly WorkflowScheduler scheduler = new WorkflowScheduler();
        private readonly RuntimeWorkflowModel runtime;
        private readonly DesignTimeWorkflowModel design;
        private readonly EngineRuntimeAdapter adapter;
        private readonly Guid tab;

        public ValueBlockTests()
        {
            SympholightInitialization.Initialize();
            IoC.BootstrapApplication();
            design = new DesignTimeWorkflowModel();
            runtime = new RuntimeWorkflowModel(scheduler, null);
            design.RegisterBlockFactory(new DesignFactory(SourceType));
            runtime.RegisterBlockFactory(new SourceFactory());
            runtime.RegisterBlockFactory(new SinkFactory());
            foreach (var type in new[] { SinkType, PulseGeneratorBlock.Type, ValueFromSwitchCaseBlock.Type, NotDescriptor.Descriptor, DivideBlockType.Type, MultiplyDescriptor.Descriptor })
                design.RegisterBlockFactory(new DesignFactory(type));
            runtime.RegisterBlockFactory(ValueFromSwitchBlockFactory.Instance);
            runtime.RegisterBlockFactory(NotRuntimeBlockFactory.Instance);
            runtime.RegisterBlockFactory(DivideBlockFactory.Instance);
            runtime.RegisterBlockFactory(MultiplyRuntimeBlockFactory.Instance);
            runtime.RegisterBlockFactory(PulseGeneratorBlockFactory.Instance);
            adapter = new EngineRuntimeAdapter(design, runtime);
            scheduler.Initialize();
            tab = design.CreateTab("Main").TabIdentifier;
        }

        public void Dispose()
        {
            adapter.Dispose();
            runtime.Clear();
            runtime.Dispose();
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
        public void ValueFromSwitchGivesTheInputTheSwitchChooses()
        {
            var sourceDesign = design.CreateDesignTimeBlock(SourceType, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            var block = (DesignTimeBlock)design.CreateDesignTimeBlock(ValueFromSwitchCaseBlock.Type, 100, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            Assert.NotNull(sourceDesign.GetPort(SwitchOut).Connect(block.GetPort(ValueFromSwitchCaseBlock.InputPort1)));
            ((IDesignTimeBlockProperty)block.InterchangeableInputs.Single(x => x.Identifier == ValueFromSwitchCaseBlock.TrueInput.Identifier).CurrentContent).Value = 7.0;
            ((IDesignTimeBlockProperty)block.InterchangeableInputs.Single(x => x.Identifier == ValueFromSwitchCaseBlock.FalseInput.Identifier).CurrentContent).Value = 3.0;

            var source = (SourceBlock)runtime.FindBlock(sourceDesign.Id);
            var output = (RuntimeDataPort<object>)runtime.FindBlock(block.Id).FindPort(ValueFromSwitchCaseBlock.OutputPort.Identifier);

            Assert.True(WaitFor(() => { source.Emit(true); return Equals(output.CurrentValue, 7.0); }), "switch on did not give the true input");
            Assert.True(WaitFor(() => { source.Emit(false); return Equals(output.CurrentValue, 3.0); }), "switch off did not give the false input");
        }

        [Fact]
        public void NotOrsItsOperandsAndInvertsThemWhenNegated()
        {
            var sourceDesign = design.CreateDesignTimeBlock(SourceType, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            var block = (DesignTimeBlock)design.CreateDesignTimeBlock(NotDescriptor.Descriptor, 100, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            Assert.NotNull(sourceDesign.GetPort(SwitchOut).Connect(block.GetPort(NotDescriptor.Operand1.PortDescriptor)));
            block.SetPropertyValue(NotDescriptor.Negate, true);

            var source = (SourceBlock)runtime.FindBlock(sourceDesign.Id);
            var result = (RuntimeDataPort<bool>)runtime.FindBlock(block.Id).FindPort(NotDescriptor.Result.Identifier);

            Assert.True(WaitFor(() => { source.Emit(false); return result.CurrentValue; }), "false was not negated to true");
            Assert.True(WaitFor(() => { source.Emit(true); return !result.CurrentValue; }), "true was not negated to false");
        }

        [Fact]
        public void DivideGivesTheDividendOverTheDivisor()
        {
            var sourceDesign = design.CreateDesignTimeBlock(SourceType, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            var block = (DesignTimeBlock)design.CreateDesignTimeBlock(DivideBlockType.Type, 100, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            Assert.NotNull(sourceDesign.GetPort(ValueOut).Connect(block.GetPort(DivideBlockDescriptor.DividendInputPort)));
            ((IDesignTimeBlockProperty)block.InterchangeableInputs.Single(x => x.Identifier == DivideBlockType.Divisor.Identifier).CurrentContent).Value = 4.0;

            var source = (SourceBlock)runtime.FindBlock(sourceDesign.Id);
            var quotient = (RuntimeDataPort<double>)runtime.FindBlock(block.Id).FindPort(DivideBlockDescriptor.QuotientOutputPort.Identifier);

            Assert.True(WaitFor(() => { source.Emit(10.0); return quotient.CurrentValue == 2.5; }), "10 / 4 did not give 2.5");
        }

        [Fact]
        public void DivideByZeroFailsTheRunAndKeepsTheLastQuotient()
        {
            var sourceDesign = design.CreateDesignTimeBlock(SourceType, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            var block = (DesignTimeBlock)design.CreateDesignTimeBlock(DivideBlockType.Type, 100, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            Assert.NotNull(sourceDesign.GetPort(ValueOut).Connect(block.GetPort(DivideBlockDescriptor.DividendInputPort)));
            var divisor = (IDesignTimeBlockProperty)block.InterchangeableInputs.Single(x => x.Identifier == DivideBlockType.Divisor.Identifier).CurrentContent;

            var source = (SourceBlock)runtime.FindBlock(sourceDesign.Id);
            var running = runtime.FindBlock(block.Id);
            var quotient = (RuntimeDataPort<double>)running.FindPort(DivideBlockDescriptor.QuotientOutputPort.Identifier);
            Assert.True(WaitFor(() => { source.Emit(6.0); return quotient.CurrentValue == 6.0; }), "6 / 1 did not give 6");

            divisor.Value = 0.0;
            Assert.True(WaitFor(() => { source.Emit(6.0); return running.ExecutionFailed; }), "a zero divisor did not fail the run");
            Assert.Equal(6.0, quotient.CurrentValue);
        }

        [Fact]
        public void MultiplyAppliesEachOperandWithItsOperator()
        {
            var sourceDesign = design.CreateDesignTimeBlock(SourceType, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            var block = (DesignTimeBlock)design.CreateDesignTimeBlock(MultiplyDescriptor.Descriptor, 100, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            Assert.NotNull(sourceDesign.GetPort(ValueOut).Connect(block.GetPort(MultiplyDescriptor.Operand1.PortDescriptor)));
            var second = block.InterchangeableInputs.Single(x => x.Identifier == MultiplyDescriptor.Operand2.Identifier);
            second.CurrentContentType = InterchangeableInputType.Property;
            ((IDesignTimeBlockProperty)second.CurrentContent).Value = 2.5;

            var source = (SourceBlock)runtime.FindBlock(sourceDesign.Id);
            var result = (RuntimeDataPort<double>)runtime.FindBlock(block.Id).FindPort(MultiplyDescriptor.Result.Identifier);

            Assert.True(WaitFor(() => { source.Emit(3.0); return result.CurrentValue == 7.5; }), "3 * 2.5 did not give 7.5");
            block.SetPropertyValue(MultiplyDescriptor.Operators, "*/");
            Assert.True(WaitFor(() => { source.Emit(5.0); return result.CurrentValue == 2.0; }), "5 / 2.5 did not give 2");
        }

        [Fact]
        public void PulseGeneratorFiresOncePerCycle()
        {
            var block = (DesignTimeBlock)design.CreateDesignTimeBlock(PulseGeneratorBlock.Type, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            var sinkDesign = design.CreateDesignTimeBlock(SinkType, 100, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            block.SetPropertyValue(PulseGeneratorBlock.DutyCycleInputDescriptor, 0.2);
            Assert.NotNull(block.GetPort(PulseGeneratorBlock.PulseOutput).Connect(sinkDesign.GetPort(EventIn)));

            var sink = (SinkBlock)runtime.FindBlock(sinkDesign.Id);
            var watch = Stopwatch.StartNew();
            Assert.True(WaitFor(() => sink.Events >= 5), "the pulse generator did not fire five times");
            Assert.True(watch.ElapsedMilliseconds >= 600, "five pulses of a 0.2 s cycle came within " + watch.ElapsedMilliseconds + " ms");
        }
    }
}
