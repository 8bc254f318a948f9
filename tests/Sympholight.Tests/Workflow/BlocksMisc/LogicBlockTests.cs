using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.Blocks.Logic.Model;
using SympholightCore.Workflow.Blocks.Misc.Engine;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base;
using Xunit;

namespace Sympholight.Tests.Workflow.BlocksMisc
{
    /// <summary>
    /// The logic blocks of the workflow as the program's factories make them, mirrored by the
    /// program's adapter from the designer into the runtime: a test source block sets a number or
    /// a text, as a sensor block would, and the block's outputs follow.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class LogicBlockTests : IDisposable
    {
        private static readonly DoublePortDescriptor ValueOut = new DoublePortDescriptor("value", "value", PortDirection.Out);
        private static readonly StringPortDescriptor TextOut = new StringPortDescriptor("text", "text", PortDirection.Out);
        private static readonly IBlockType SourceType = new BlockType("test.source", "Source", false, new IPortDescriptor[] { ValueOut, TextOut });

        /// <summary>A block whose output the test sets, as a sensor block would.</summary>
        private sealed class SourceBlock : RuntimeBlock
        {
            public SourceBlock(RuntimeWorkflowModel owner, INotifyInitialized notify, Guid id, object designBlock, WorkflowScheduleModes mode, Guid instance)
                : base(owner, notify, SourceType, id, designBlock, mode, instance)
            {
            }

            public void Emit(double value)
            {
                GetPort<double, double>(ValueOut).SetValueFromOwner(this, value);
            }

            public void Emit(string text)
            {
                GetPort<string, string>(TextOut).SetValueFromOwner(this, text);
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

        public LogicBlockTests()
        {
            SympholightInitialization.Initialize();
            IoC.BootstrapApplication();
            design = new DesignTimeWorkflowModel();
            runtime = new RuntimeWorkflowModel(scheduler, null);
            design.RegisterBlockFactory(new DesignFactory(SourceType));
            design.RegisterBlockFactory(new DesignFactory(MergeWithConditionBlock.Type));
            runtime.RegisterBlockFactory(new SourceFactory());
            runtime.RegisterBlockFactory(MergeWithConditionBlockFactory.Instance);
            design.RegisterBlockFactory(SwitchCaseBlockFactory.SwitchCase);
            runtime.RegisterBlockFactory(SwitchBlockFactory.Instance);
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
        public void SourceIsComparedWithTheCompareValueByTheChosenOperator()
        {
            var sourceDesign = design.CreateDesignTimeBlock(SourceType, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            var block = (DesignTimeBlock)design.CreateDesignTimeBlock(MergeWithConditionBlock.Type, 100, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            Assert.NotNull(sourceDesign.GetPort(ValueOut).Connect(block.GetPort(MergeWithConditionBlock.DataPortSource)));
            block.SetPropertyValue(MergeWithConditionBlock.OptionCompareOperator, CompareOperator.GreaterThan);
            var compareValue = block.InterchangeableInputs.Single(x => x.Identifier == MergeWithConditionBlock.OptionCompareValue.Identifier);
            ((IDesignTimeBlockProperty)compareValue.CurrentContent).Value = 3.0;

            var source = (SourceBlock)runtime.FindBlock(sourceDesign.Id);
            var result = (RuntimeDataPort<bool>)runtime.FindBlock(block.Id).FindPort(MergeWithConditionBlock.DataPortResult.Identifier);

            source.Emit(5.0);
            Assert.True(WaitFor(() => result.CurrentValue), "5 > 3 did not give true");
            source.Emit(1.0);
            Assert.True(WaitFor(() => !result.CurrentValue), "1 > 3 did not give false");
        }

        [Fact]
        public void SwitchCaseSetsTheMatchingCaseAndOtherwiseTheDefaultUnlessTheValueIsIgnored()
        {
            var sourceDesign = design.CreateDesignTimeBlock(SourceType, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            var block = (SwitchCaseDesignTimeBlock)design.CreateDesignTimeBlock(SwitchCaseBlock.Type, 100, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            block.SetPropertyValue(SwitchCaseBlock.DefaultPortModeProperty, SwitchCaseOutputTypes.BoolOut);
            block.SetNewPortList(new List<Tuple<string, SwitchCaseOutputTypes>> { Tuple.Create("Red", SwitchCaseOutputTypes.BoolOut), Tuple.Create("Blue", SwitchCaseOutputTypes.BoolOut) });
            block.IgnoredCasesList = new List<string> { "Off" };
            Assert.NotNull(sourceDesign.GetPort(TextOut).Connect(block.GetPort(SwitchCaseBlock.InputPort)));

            var source = (SourceBlock)runtime.FindBlock(sourceDesign.Id);
            var running = runtime.FindBlock(block.Id);
            Func<string, bool> output = id => ((RuntimeDataPort<bool>)running.FindPort(id)).CurrentValue;
            string red = SwitchCaseBlock.GetPortIdentifier("Red", SwitchCaseOutputTypes.BoolOut);
            string blue = SwitchCaseBlock.GetPortIdentifier("Blue", SwitchCaseOutputTypes.BoolOut);
            string other = SwitchCaseBlock.DefaultBooleanPort.Identifier;

            source.Emit("Red");
            Assert.True(WaitFor(() => output(red) && !output(blue) && !output(other)), "Red did not set its case alone");
            source.Emit("Green");
            Assert.True(WaitFor(() => !output(red) && !output(blue) && output(other)), "an unknown value did not set the default");
            source.Emit("Off");
            Assert.True(WaitFor(() => !output(red) && !output(blue) && !output(other)), "an ignored value set an output");
        }

        [Fact]
        public void SwitchCaseClearsThePreviousCaseBeforeItFiresTheNewCasesEvent()
        {
            var sourceDesign = design.CreateDesignTimeBlock(SourceType, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            var block = (SwitchCaseDesignTimeBlock)design.CreateDesignTimeBlock(SwitchCaseBlock.Type, 100, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            block.SetNewPortList(new List<Tuple<string, SwitchCaseOutputTypes>> { Tuple.Create("Red", SwitchCaseOutputTypes.BoolOut), Tuple.Create("Blue", SwitchCaseOutputTypes.EventOut) });
            Assert.NotNull(sourceDesign.GetPort(TextOut).Connect(block.GetPort(SwitchCaseBlock.InputPort)));

            var source = (SourceBlock)runtime.FindBlock(sourceDesign.Id);
            var running = runtime.FindBlock(block.Id);
            var red = (RuntimeDataPort<bool>)running.FindPort(SwitchCaseBlock.GetPortIdentifier("Red", SwitchCaseOutputTypes.BoolOut));
            bool? redAtBlue = null;
            BlockTestBench.Listen(running, SwitchCaseBlock.GetPortIdentifier("Blue", SwitchCaseOutputTypes.EventOut), () => redAtBlue = red.CurrentValue);

            source.Emit("Red");
            Assert.True(WaitFor(() => red.CurrentValue), "Red did not set its case");
            source.Emit("Blue");
            Assert.True(WaitFor(() => redAtBlue != null), "Blue did not fire its event");
            Assert.False(redAtBlue, "Blue's event fired while Red was still set");
        }

        [Fact]
        public void SwitchCasePortsComeBackWithTheirCasesWhenTheShowIsLoaded()
        {
            var block = (SwitchCaseDesignTimeBlock)design.CreateDesignTimeBlock(SwitchCaseBlock.Type, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            block.SetNewPortList(new List<Tuple<string, SwitchCaseOutputTypes>> { Tuple.Create("Red", SwitchCaseOutputTypes.BoolOut), Tuple.Create("Blue", SwitchCaseOutputTypes.EventOut) });
            var saved = new PersistentModelWriter(design).SaveToPersistentModel();

            var reloaded = new DesignTimeWorkflowModel();
            reloaded.RegisterBlockFactory(SwitchCaseBlockFactory.SwitchCase);
            Assert.True(new PersistentModelReader(reloaded).LoadFromPersistentModel(saved));

            var loaded = (SwitchCaseDesignTimeBlock)reloaded.FindBlockByBlockId(block.Id);
            Assert.Equal(new[] { "Blue:EventOut", "Red:BoolOut" }, loaded.ExpressionToPortMap.Keys.Select(k => k.Item1 + ":" + k.Item2).OrderBy(x => x));
            Assert.Equal("Red", loaded.ExpressionToPortMap[Tuple.Create("Red", SwitchCaseOutputTypes.BoolOut)].DisplayName);
        }

        [Fact]
        public void TypeConverterTurnsTextIntoABoolean()
        {
            design.RegisterBlockFactory(A.ConverterBlockFactory.Instance);
            runtime.RegisterBlockFactory(TypeConverterBlockFactory.Instance);
            var sourceDesign = design.CreateDesignTimeBlock(SourceType, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            var block = (DesignTimeBlock)design.CreateDesignTimeBlock(ConverterBlock.Type, 100, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            block.SetPropertyValue(ConverterBlock.OutputPortTypes, "BoolType");
            Assert.NotNull(sourceDesign.GetPort(TextOut).Connect(block.GetPort(ConverterBlock.StringPortIn)));

            var source = (SourceBlock)runtime.FindBlock(sourceDesign.Id);
            var output = (RuntimeDataPort<bool>)runtime.FindBlock(block.Id).FindPort(ConverterBlock.BoolPortOut.Identifier);

            source.Emit("True");
            Assert.True(WaitFor(() => output.CurrentValue), "\"True\" did not give true");
            source.Emit("false");
            Assert.True(WaitFor(() => !output.CurrentValue), "\"false\" did not give false");
        }
    }
}
