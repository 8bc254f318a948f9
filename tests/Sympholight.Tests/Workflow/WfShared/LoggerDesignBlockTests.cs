using System;
using System.Linq;
using SympholightCore.SharedBlocks.Misc.Model;
using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.Blocks.Data.Flow;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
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
            using var bench = new BlockTestBench();
            bench.Design.RegisterBlockFactory(DataTypeAnyBlockFactory.Instance);
            bench.Runtime.RegisterBlockFactory(LoggerRuntimeBlockFactory.Instance);
            var sourceDesign = bench.Place(BlockTestBench.SourceType);
            var block = bench.Place(DataTypeAnyBlockType.Type);
            Assert.IsType<DataTypeAnyDesignTimeBlock>(block);
            ((IDesignTimeBlockProperty)block.InterchangeableInputs.Single(x => x.Identifier == DataTypeAnyBlockType.TextInput.Identifier).CurrentContent).Value = "lamp on";
            Assert.NotNull(sourceDesign.GetPort(BlockTestBench.TextOut).Connect(ValueInput(block)));

            var source = bench.Running<BlockTestBench.SourceBlock>(sourceDesign);
            var running = bench.Running<RuntimeBlock>(block);
            Assert.IsType<LoggerRuntimeBlock>(running);
            var dataOut = (RuntimeDataPort<string>)running.FindPort(DataTypeAnyBlockType.DataOut.Identifier);
            Assert.True(BlockTestBench.WaitFor(() => { source.Emit("value"); return dataOut.CurrentValue == "lamp on"; }), "the logger did not pass the message on");
        }

        /// <summary>The logger's passive text input, whose values make it write its message.</summary>
        internal static IDesignTimePort ValueInput(IDesignTimeBlock block) =>
            block.Ports.Single(p => p.PortDescriptor is StringPortDescriptor && p.PortDescriptor.Direction == PortDirection.In);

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
            var block = design.CreateDesignTimeBlock(DataTypeAnyBlockType.Type, 0, 0, design.CreateTab("Main").TabIdentifier, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            ((IDesignTimeBlockProperty)block.InterchangeableInputs.Single(x => x.Identifier == DataTypeAnyBlockType.TextInput.Identifier).CurrentContent).Value = "lamp on";
            ((IDesignTimeBlockProperty)block.InterchangeableInputs.Single(x => x.Identifier == DataTypeAnyBlockType.LevelInput.Identifier).CurrentContent).Value = LogLevel.Warning;

            Assert.True(new PersistentModelReader(reloaded).LoadFromPersistentModel(new PersistentModelWriter(design).SaveToPersistentModel()));

            var loaded = reloaded.FindBlockByBlockId(block.Id);
            Assert.IsType<DataTypeAnyDesignTimeBlock>(loaded);
            Assert.Equal("lamp on", Input(loaded, DataTypeAnyBlockType.TextInput));
            Assert.Equal(LogLevel.Warning, Input(loaded, DataTypeAnyBlockType.LevelInput));
        }
    }
}
