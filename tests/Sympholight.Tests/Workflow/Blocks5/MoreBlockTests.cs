using System.Diagnostics;
using System.Threading;
using A;
using log4net;
using log4net.Appender;
using log4net.Core;
using SympholightCore.SharedBlocks.Misc.Model;
using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.Blocks.Data.Flow;
using SympholightCore.Workflow.Blocks.Misc.Runtime;
using SympholightCore.Workflow.Blocks.Utility.Model;
using SympholightCore.Workflow.Blocks.WaitUntil;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base;
using Xunit;

namespace Sympholight.Tests.Workflow.Blocks5
{
    /// <summary>
    /// The logger and wait-until blocks as the program's factories make them, on the shared bench
    /// (designer and runtime joined by the program's adapter); the program's pulse generator gives
    /// them their events, as a trigger block would.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class MoreBlockTests
    {
        private static void SetInput(DesignTimeBlock block, InterchangeableInputDescriptor input, object value)
        {
            ((IDesignTimeBlockProperty)System.Linq.Enumerable.Single(block.InterchangeableInputs, x => x.Identifier == input.Identifier).CurrentContent).Value = value;
        }

        [Fact]
        public void LoggerWritesTheMessageAtItsLevelAndPassesItOn()
        {
            using var bench = new BlockTestBench(LoggerRuntimeBlockFactory.Instance);
            var sourceDesign = bench.Place(BlockTestBench.SourceType);
            var block = bench.Place(DataTypeAnyBlockType.Type);
            SetInput(block, DataTypeAnyBlockType.TextInput, "door opened");
            SetInput(block, DataTypeAnyBlockType.LevelInput, LogLevel.Warning);
            Assert.NotNull(sourceDesign.GetPort(BlockTestBench.TextOut).Connect(Sympholight.Tests.Workflow.WfShared.LoggerDesignBlockTests.ValueInput(block)));

            var source = bench.Running<BlockTestBench.SourceBlock>(sourceDesign);
            var dataOut = (RuntimeDataPort<string>)bench.Running<RuntimeBlock>(block).FindPort(DataTypeAnyBlockType.DataOut.Identifier);

            var logger = (log4net.Repository.Hierarchy.Logger)LogManager.GetLogger(typeof(RuntimeBlock).Assembly, TORVEREXConstants.WorkflowEngineLogSectionName + "." + DataTypeAnyBlockType.Type.Identifier).Logger;
            var log = new MemoryAppender();
            var wasConfigured = logger.Hierarchy.Configured;
            logger.Hierarchy.Configured = true;
            logger.AddAppender(log);
            try
            {
                Assert.True(BlockTestBench.WaitFor(() => { source.Emit("value"); return dataOut.CurrentValue == "door opened"; }), "the logger did not pass the message on");
                Assert.True(BlockTestBench.WaitFor(() => System.Linq.Enumerable.Any(log.GetEvents(), e => e.Level == Level.Warn && (string)e.MessageObject == "door opened")), "the message was not logged as a warning");
            }
            finally
            {
                logger.RemoveAppender(log);
                logger.Hierarchy.Configured = wasConfigured;
            }
        }

        [Fact]
        public void WaitUntilIsOnForTheDelayThenFiresDone()
        {
            using var bench = new BlockTestBench(WaitUntilRuntimeBlockFactory.Instance, PulseGeneratorBlockFactory.Instance);
            var pulse = bench.Place(PulseGeneratorBlock.Type);
            var block = bench.Place(TimeDelayBlockDescriptors.Definition);
            var sinkDesign = bench.Place(BlockTestBench.SinkType);
            pulse.SetPropertyValue(PulseGeneratorBlock.DutyCycleInputDescriptor, 1.0);
            SetInput(block, TimeDelayBlockDescriptors.DelayTimeInput, 0.3);
            Assert.NotNull(pulse.GetPort(PulseGeneratorBlock.PulseOutput).Connect(block.GetPort(TimeDelayBlockDescriptors.TriggerInput)));
            Assert.NotNull(block.GetPort(TimeDelayBlockDescriptors.FinishedOutput).Connect(sinkDesign.GetPort(BlockTestBench.EventIn)));

            var sink = bench.Running<BlockTestBench.SinkBlock>(sinkDesign);
            var isOn = (RuntimeDataPort<bool>)bench.Running<RuntimeBlock>(block).FindPort(TimeDelayBlockDescriptors.IsOnOutput.Identifier);

            Assert.True(BlockTestBench.WaitFor(() => isOn.CurrentValue), "Do did not switch the block on");
            var watch = Stopwatch.StartNew();
            Assert.True(BlockTestBench.WaitFor(() => sink.Events > 0), "Done did not fire");
            Assert.True(watch.ElapsedMilliseconds >= 150, "Done came " + watch.ElapsedMilliseconds + " ms after Do with a 0.3 s delay");
            Assert.False(isOn.CurrentValue);
        }

        [Fact]
        public void ADelayGivenAtItsPortIsUsed()
        {
            using var bench = new BlockTestBench(WaitUntilRuntimeBlockFactory.Instance);
            var sourceDesign = bench.Place(BlockTestBench.SourceType);
            var block = bench.Place(TimeDelayBlockDescriptors.Definition);
            var input = System.Linq.Enumerable.Single(block.InterchangeableInputs, x => x.InputDescriptor == TimeDelayBlockDescriptors.DelayTimeInput);
            input.CurrentContentType = InterchangeableInputType.Port;
            Assert.NotNull(sourceDesign.GetPort(BlockTestBench.ValueOut).Connect(block.GetPort(TimeDelayBlockDescriptors.DelayTimeInput.PortDescriptor)));
            var running = bench.Running<RuntimeBlock>(block);
            var isOn = (RuntimeDataPort<bool>)running.FindPort(TimeDelayBlockDescriptors.IsOnOutput.Identifier);

            bench.Running<BlockTestBench.SourceBlock>(sourceDesign).Emit(2.0);
            Thread.Sleep(300);
            ((RuntimeEventInPort)running.FindPort(TimeDelayBlockDescriptors.TriggerInput.Identifier)).ReceiveEvent(null);

            Assert.True(BlockTestBench.WaitFor(() => isOn.CurrentValue), "the block did not start");
            Thread.Sleep(700);
            Assert.True(isOn.CurrentValue, "the delay of 2 s at the port was not used");
        }
    }
}
