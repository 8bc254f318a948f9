using System;
using System.Linq;
using SympholightCore.SharedBlocks.Misc.Model;
using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.Blocks.Data.Flow;
using SympholightCore.Workflow.Blocks.Misc.Runtime;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Blocks.Utility.Model;
using Xunit;

namespace Sympholight.Tests.Workflow.WfShared
{
    /// <summary>
    /// The logger placed through the program's designer factory runs as the logger its runtime
    /// factory makes.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class LoggerDesignBlockTests
    {
        [Fact]
        public void PlacedLoggerRunsAndPassesItsMessageOn()
        {
            using var bench = new BlockTestBench(PulseGeneratorBlockFactory.Instance);
            bench.Design.RegisterBlockFactory(DataTypeAnyBlockFactory.Instance);
            bench.Runtime.RegisterBlockFactory(LoggerRuntimeBlockFactory.Instance);
            var pulse = bench.Place(PulseGeneratorBlock.Type);
            var block = bench.Place(LoggerDescriptor.Descriptor);
            Assert.IsType<DataTypeAnyDesignTimeBlock>(block);
            pulse.SetPropertyValue(PulseGeneratorBlock.DutyCycleInputDescriptor, 0.2);
            ((IDesignTimeBlockProperty)System.Linq.Enumerable.Single(block.InterchangeableInputs, x => x.Identifier == LoggerDescriptor.MessageText.Identifier).CurrentContent).Value = "lamp on";
            Assert.NotNull(pulse.GetPort(PulseGeneratorBlock.PulseOutput).Connect(block.GetPort(CommonPortDescriptors.EventInput)));

            var running = bench.Running<RuntimeBlock>(block);
            Assert.IsType<LoggerRuntimeBlock>(running);
            var dataOut = (RuntimeDataPort<string>)running.FindPort(LoggerDescriptor.DataOut.Identifier);
            Assert.True(BlockTestBench.WaitFor(() => dataOut.CurrentValue == "lamp on"), "the logger did not pass the message on");
        }

        private static object Input(IDesignTimeBlock block, InterchangeableInputDescriptor input) =>
            ((IDesignTimeBlockProperty)block.InterchangeableInputs.Single(x => x.Identifier == input.Identifier).CurrentContent).Value;

        [Fact]
        public void PlacedLoggerComesBackWithItsMessageAndLevelWhenTheShowIsLoaded()
        {
            Torverex.Base.SympholightInitialization.Initialize();
            var design = new DesignTimeWorkflowModel();
            var reloaded = new DesignTimeWorkflowModel();
            design.RegisterBlockFactory(DataTypeAnyBlockFactory.Instance);
            reloaded.RegisterBlockFactory(DataTypeAnyBlockFactory.Instance);
            var block = design.CreateDesignTimeBlock(LoggerDescriptor.Descriptor, 0, 0, design.CreateTab("Main").TabIdentifier, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            ((IDesignTimeBlockProperty)block.InterchangeableInputs.Single(x => x.Identifier == LoggerDescriptor.MessageText.Identifier).CurrentContent).Value = "lamp on";
            ((IDesignTimeBlockProperty)block.InterchangeableInputs.Single(x => x.Identifier == LoggerDescriptor.MessageLevel.Identifier).CurrentContent).Value = LogLevel.Warning;

            Assert.True(new PersistentModelReader(reloaded).LoadFromPersistentModel(new PersistentModelWriter(design).SaveToPersistentModel()));

            var loaded = reloaded.FindBlockByBlockId(block.Id);
            Assert.IsType<DataTypeAnyDesignTimeBlock>(loaded);
            Assert.Equal("lamp on", Input(loaded, LoggerDescriptor.MessageText));
            Assert.Equal(LogLevel.Warning, Input(loaded, LoggerDescriptor.MessageLevel));
        }
    }
}
