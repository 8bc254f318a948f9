using System;
using System.Diagnostics;
using System.Linq;
using SympholightCore.Workflow.Blocks.Data.Logic;
using SympholightCore.Workflow.Blocks.Math;
using SympholightCore.Workflow.Blocks.Math.Runtime;
using SympholightCore.Workflow.Blocks.Misc.Engine;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Blocks.Misc.Runtime;
using SympholightCore.Workflow.Blocks.Utility.Model;
using DivideBlockType = SympholightCore.Workflow.Blocks.Math.Model.DivideBlock;
using DivideBlockDescriptor = SympholightCore.Workflow.Blocks.Math.Model.DivideBlockDescriptor;
using ModuloBlockType = SympholightCore.Workflow.Blocks.Math.Model.ModuloBlock;
using PowerBlockType = SympholightCore.Workflow.Blocks.Math.Model.PowerBlock;
using GetAbsoluteBlockType = SympholightCore.Workflow.Blocks.Math.Model.GetAbsoluteBlock;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Xunit;

namespace Sympholight.Tests.Workflow.Blocks5
{
    /// <summary>
    /// The value-from-switch, NOT, divide, modulo, power, absolute value, multiply and pulse generator blocks as the program's factories make them,
    /// mirrored by the program's adapter from the designer into the runtime: a test source block
    /// sets a switch or a number, as a sensor block would, and the block's output follows; a test
    /// sink block counts the events it receives.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class ValueBlockTests : IDisposable
    {
        private readonly BlockTestBench bench = new BlockTestBench(ValueFromSwitchBlockFactory.Instance, NotRuntimeBlockFactory.Instance, DivideBlockFactory.Instance,
            ModuloBlockFactory.Instance, PowerBlockFactory.Instance, GetAbsoluteBlockFactory.Instance, MultiplyRuntimeBlockFactory.Instance, PulseGeneratorBlockFactory.Instance);

        public void Dispose()
        {
            bench.Dispose();
        }

        [Fact]
        public void ValueFromSwitchGivesTheInputTheSwitchChooses()
        {
            var sourceDesign = bench.Place(BlockTestBench.SourceType);
            var block = bench.Place(ValueFromSwitchCaseBlock.Type);
            Assert.NotNull(sourceDesign.GetPort(BlockTestBench.SwitchOut).Connect(block.GetPort(ValueFromSwitchCaseBlock.InputPort1)));
            ((IDesignTimeBlockProperty)block.InterchangeableInputs.Single(x => x.Identifier == ValueFromSwitchCaseBlock.TrueInput.Identifier).CurrentContent).Value = 7.0;
            ((IDesignTimeBlockProperty)block.InterchangeableInputs.Single(x => x.Identifier == ValueFromSwitchCaseBlock.FalseInput.Identifier).CurrentContent).Value = 3.0;

            var source = bench.Running<BlockTestBench.SourceBlock>(sourceDesign);
            var output = (RuntimeDataPort<object>)bench.Running<RuntimeBlock>(block).FindPort(ValueFromSwitchCaseBlock.OutputPort.Identifier);

            Assert.True(BlockTestBench.WaitFor(() => { source.Emit(true); return Equals(output.CurrentValue, 7.0); }), "switch on did not give the true input");
            Assert.True(BlockTestBench.WaitFor(() => { source.Emit(false); return Equals(output.CurrentValue, 3.0); }), "switch off did not give the false input");
        }

        [Fact]
        public void NotOrsItsOperandsAndInvertsThemWhenNegated()
        {
            var sourceDesign = bench.Place(BlockTestBench.SourceType);
            var block = bench.Place(NotDescriptor.Descriptor);
            Assert.NotNull(sourceDesign.GetPort(BlockTestBench.SwitchOut).Connect(block.GetPort(NotDescriptor.Operand1.PortDescriptor)));
            block.SetPropertyValue(NotDescriptor.Negate, true);

            var source = bench.Running<BlockTestBench.SourceBlock>(sourceDesign);
            var result = (RuntimeDataPort<bool>)bench.Running<RuntimeBlock>(block).FindPort(NotDescriptor.Result.Identifier);

            Assert.True(BlockTestBench.WaitFor(() => { source.Emit(false); return result.CurrentValue; }), "false was not negated to true");
            Assert.True(BlockTestBench.WaitFor(() => { source.Emit(true); return !result.CurrentValue; }), "true was not negated to false");
        }

        [Fact]
        public void DivideGivesTheDividendOverTheDivisor()
        {
            var sourceDesign = bench.Place(BlockTestBench.SourceType);
            var block = bench.Place(DivideBlockType.Type);
            Assert.NotNull(sourceDesign.GetPort(BlockTestBench.ValueOut).Connect(block.GetPort(DivideBlockDescriptor.DividendInputPort)));
            ((IDesignTimeBlockProperty)block.InterchangeableInputs.Single(x => x.Identifier == DivideBlockType.Divisor.Identifier).CurrentContent).Value = 4.0;

            var source = bench.Running<BlockTestBench.SourceBlock>(sourceDesign);
            var quotient = (RuntimeDataPort<double>)bench.Running<RuntimeBlock>(block).FindPort(DivideBlockDescriptor.QuotientOutputPort.Identifier);

            Assert.True(BlockTestBench.WaitFor(() => { source.Emit(10.0); return quotient.CurrentValue == 2.5; }), "10 / 4 did not give 2.5");
        }

        [Fact]
        public void DivideByZeroFailsTheRunAndKeepsTheLastQuotient()
        {
            var sourceDesign = bench.Place(BlockTestBench.SourceType);
            var block = bench.Place(DivideBlockType.Type);
            Assert.NotNull(sourceDesign.GetPort(BlockTestBench.ValueOut).Connect(block.GetPort(DivideBlockDescriptor.DividendInputPort)));
            var divisor = (IDesignTimeBlockProperty)block.InterchangeableInputs.Single(x => x.Identifier == DivideBlockType.Divisor.Identifier).CurrentContent;

            var source = bench.Running<BlockTestBench.SourceBlock>(sourceDesign);
            var running = bench.Running<RuntimeBlock>(block);
            var quotient = (RuntimeDataPort<double>)running.FindPort(DivideBlockDescriptor.QuotientOutputPort.Identifier);
            Assert.True(BlockTestBench.WaitFor(() => { source.Emit(6.0); return quotient.CurrentValue == 6.0; }), "6 / 1 did not give 6");

            divisor.Value = 0.0;
            Assert.True(BlockTestBench.WaitFor(() => { source.Emit(6.0); return running.ExecutionFailed; }), "a zero divisor did not fail the run");
            Assert.Equal(6.0, quotient.CurrentValue);
        }

        [Fact]
        public void ModuloGivesTheRemainderAndFailsTheRunOnAZeroDivisor()
        {
            var sourceDesign = bench.Place(BlockTestBench.SourceType);
            var block = bench.Place(ModuloBlockType.Type);
            Assert.NotNull(sourceDesign.GetPort(BlockTestBench.ValueOut).Connect(block.GetPort(ModuloBlockType.DividendInputPort)));
            var divisor = (IDesignTimeBlockProperty)block.InterchangeableInputs.Single(x => x.Identifier == ModuloBlockType.Divisor.Identifier).CurrentContent;
            divisor.Value = 4.0;

            var source = bench.Running<BlockTestBench.SourceBlock>(sourceDesign);
            var running = bench.Running<RuntimeBlock>(block);
            var remainder = (RuntimeDataPort<double>)running.FindPort(ModuloBlockType.RemainderOutputPort.Identifier);
            Assert.True(BlockTestBench.WaitFor(() => { source.Emit(10.5); return remainder.CurrentValue == 2.5; }), "10.5 mod 4 did not give 2.5");

            divisor.Value = 0.0;
            Assert.True(BlockTestBench.WaitFor(() => { source.Emit(10.5); return running.ExecutionFailed; }), "a zero divisor did not fail the run");
            Assert.Equal(2.5, remainder.CurrentValue);
        }

        [Fact]
        public void PowerRaisesTheBaseToTheExponent()
        {
            var sourceDesign = bench.Place(BlockTestBench.SourceType);
            var block = bench.Place(PowerBlockType.Type);
            Assert.NotNull(sourceDesign.GetPort(BlockTestBench.ValueOut).Connect(block.GetPort(PowerBlockType.BaseInputPort)));
            ((IDesignTimeBlockProperty)block.InterchangeableInputs.Single(x => x.Identifier == PowerBlockType.Exponent.Identifier).CurrentContent).Value = 3.0;

            var source = bench.Running<BlockTestBench.SourceBlock>(sourceDesign);
            var result = (RuntimeDataPort<double>)bench.Running<RuntimeBlock>(block).FindPort(PowerBlockType.ResultOutputPort.Identifier);

            Assert.True(BlockTestBench.WaitFor(() => { source.Emit(2.0); return result.CurrentValue == 8.0; }), "2 ^ 3 did not give 8");
        }

        [Fact]
        public void GetAbsoluteDropsTheSign()
        {
            var sourceDesign = bench.Place(BlockTestBench.SourceType);
            var block = bench.Place(GetAbsoluteBlockType.Type);
            Assert.NotNull(sourceDesign.GetPort(BlockTestBench.ValueOut).Connect(block.GetPort(GetAbsoluteBlockType.InputPort)));

            var source = bench.Running<BlockTestBench.SourceBlock>(sourceDesign);
            var result = (RuntimeDataPort<double>)bench.Running<RuntimeBlock>(block).FindPort(GetAbsoluteBlockType.ResultOutputPort.Identifier);

            Assert.True(BlockTestBench.WaitFor(() => { source.Emit(-4.5); return result.CurrentValue == 4.5; }), "|-4.5| did not give 4.5");
        }

        [Fact]
        public void MultiplyAppliesEachOperandWithItsOperator()
        {
            var sourceDesign = bench.Place(BlockTestBench.SourceType);
            var block = bench.Place(MultiplyDescriptor.Descriptor);
            Assert.NotNull(sourceDesign.GetPort(BlockTestBench.ValueOut).Connect(block.GetPort(MultiplyDescriptor.Operand1.PortDescriptor)));
            var second = block.InterchangeableInputs.Single(x => x.Identifier == MultiplyDescriptor.Operand2.Identifier);
            second.CurrentContentType = InterchangeableInputType.Property;
            ((IDesignTimeBlockProperty)second.CurrentContent).Value = 2.5;

            var source = bench.Running<BlockTestBench.SourceBlock>(sourceDesign);
            var result = (RuntimeDataPort<double>)bench.Running<RuntimeBlock>(block).FindPort(MultiplyDescriptor.Result.Identifier);

            Assert.True(BlockTestBench.WaitFor(() => { source.Emit(3.0); return result.CurrentValue == 7.5; }), "3 * 2.5 did not give 7.5");
            block.SetPropertyValue(MultiplyDescriptor.Operators, "*/");
            Assert.True(BlockTestBench.WaitFor(() => { source.Emit(5.0); return result.CurrentValue == 2.0; }), "5 / 2.5 did not give 2");
        }

        [Fact]
        public void PulseGeneratorFiresOncePerCycle()
        {
            var block = bench.Place(PulseGeneratorBlock.Type);
            var sinkDesign = bench.Place(BlockTestBench.SinkType);
            block.SetPropertyValue(PulseGeneratorBlock.DutyCycleInputDescriptor, 0.2);
            Assert.NotNull(block.GetPort(PulseGeneratorBlock.PulseOutput).Connect(sinkDesign.GetPort(BlockTestBench.EventIn)));

            var sink = bench.Running<BlockTestBench.SinkBlock>(sinkDesign);
            var watch = Stopwatch.StartNew();
            Assert.True(BlockTestBench.WaitFor(() => sink.Events >= 5), "the pulse generator did not fire five times");
            Assert.True(watch.ElapsedMilliseconds >= 600, "five pulses of a 0.2 s cycle came within " + watch.ElapsedMilliseconds + " ms");
        }

        [Fact]
        public void APulseGeneratorWithACycleThatRoundsToZeroDoesNotStopTheOthers()
        {
            bench.Place(PulseGeneratorBlock.Type).SetPropertyValue(PulseGeneratorBlock.DutyCycleInputDescriptor, 0.01);
            var block = bench.Place(PulseGeneratorBlock.Type);
            var sinkDesign = bench.Place(BlockTestBench.SinkType);
            block.SetPropertyValue(PulseGeneratorBlock.DutyCycleInputDescriptor, 0.2);
            Assert.NotNull(block.GetPort(PulseGeneratorBlock.PulseOutput).Connect(sinkDesign.GetPort(BlockTestBench.EventIn)));

            var sink = bench.Running<BlockTestBench.SinkBlock>(sinkDesign);
            Assert.True(BlockTestBench.WaitFor(() => sink.Events >= 2), "the pulse generator with a 0.2 s cycle did not fire");
        }
    }
}
