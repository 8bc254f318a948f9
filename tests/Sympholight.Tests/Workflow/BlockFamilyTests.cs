using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.IO;
using System.Xml.Serialization;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using Autofac;
using SympholightCore.Workflow.Blocks.Math.Model;
using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.Blocks.Misc;
using SympholightCore.Workflow.Blocks.Misc.Engine;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base;
using Torverex.Base.Timing;
using Xunit;

namespace Sympholight.Tests.Workflow
{
    /// <summary>
    /// The workflow's block families as the program builds them: a design-time block made by its
    /// designer factory, mirrored into the runtime by the program's adapter, where the runtime
    /// factory's block computes the value the designer then shows.
    /// </summary>
    [Collection("Workflow engine")]
    public class BlockFamilyTests : IDisposable
    {
        /// <summary>The timer the program's core module registers for the runtime model.</summary>
        private sealed class BlockTimerModule : Module
        {
            protected override void Load(ContainerBuilder builder)
            {
                builder.RegisterType<ThreadingTimer>().As<ITimer>();
            }
        }

        private static readonly BoolPortDescriptor BoolOut = new BoolPortDescriptor("bool", "bool", PortDirection.Out);
        private static readonly DoublePortDescriptor DoubleOut = new DoublePortDescriptor("double", "double", PortDirection.Out);
        private static readonly IBlockType SourceType = new BlockType("test.family.source", "Source", false, new IPortDescriptor[] { BoolOut, DoubleOut });

        /// <summary>A block whose outputs the test sets, as a sensor block would.</summary>
        private sealed class SourceBlock : RuntimeBlock
        {
            public SourceBlock(RuntimeWorkflowModel owner, INotifyInitialized notify, Guid id, object designId)
                : base(owner, notify, SourceType, id, designId, WorkflowScheduleModes.Unspecified, Guid.Empty)
            {
            }

            public void Emit(bool value)
            {
                GetPort<bool, bool>(BoolOut).SetValueFromOwner(this, value);
            }

            public void Emit(double value)
            {
                GetPort<double, double>(DoubleOut).SetValueFromOwner(this, value);
            }

            protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out System.Collections.Generic.List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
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

            internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized notify, Guid id, object designId, WorkflowScheduleModes mode, Guid instance)
            {
                return new SourceBlock(model, notify, id, designId);
            }
        }

        private sealed class SourceDesignBlock : DesignTimeBlock
        {
            public SourceDesignBlock(IDesignTimeWorkflowModel owner, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
                : base(owner, SourceType, x, y, tab, id, mode, instance)
            {
            }
        }

        private sealed class SourceDesignFactory : DesignTimeBlockFactory
        {
            public SourceDesignFactory() : base(SourceType, null)
            {
            }

            public override bool CreatesInstanceBasedBlocks => false;

            internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
            {
                return new SourceDesignBlock(owner, x, y, tab, id, mode, instance);
            }
        }

        /// <summary>Fires the blocks' initialization once the test has set them up.</summary>
        private sealed class Initializer : INotifyInitialized
        {
            private Action callbacks;

            public void SetNotificationCallback(Action callback)
            {
                callbacks += callback;
            }

            public void Complete()
            {
                callbacks?.Invoke();
            }
        }

        private readonly WorkflowScheduler scheduler = new WorkflowScheduler();
        private readonly RuntimeWorkflowModel runtime;
        private readonly DesignTimeWorkflowModel design;
        private readonly EngineRuntimeAdapter adapter;
        private readonly Guid tab;
        private readonly System.Collections.Generic.List<RuntimeBlock> runtimeOnly = new System.Collections.Generic.List<RuntimeBlock>();
        private readonly FixedClock clock = new FixedClock { Now = new DateTime(2026, 1, 10, 12, 0, 0) };

        public BlockFamilyTests()
        {
            SympholightInitialization.Initialize();
            IoC.BootstrapApplication();
            design = new DesignTimeWorkflowModel();
            runtime = new RuntimeWorkflowModel(scheduler, null);
            design.RegisterBlockFactory(LogicGateBlockFactory.Instance);
            runtime.RegisterBlockFactory(A.AndGateRuntimeBlockFactory.Instance);
            design.RegisterBlockFactory(CustomMathBlockFactory.Instance);
            runtime.RegisterBlockFactory(SympholightCore.Workflow.Blocks.Math.Runtime.CustomMathBlockFactory.Instance);
            design.RegisterBlockFactory(new A.TimeTriggerDesignTimeBlockFactory(clock));
            runtime.RegisterBlockFactory(new A.RuntimeTimeTriggerBlockFactory(clock));
            design.RegisterBlockFactory(new SympholightCore.Workflow.FactoryImpl.TimeConditionBlockFactory(clock));
            runtime.RegisterBlockFactory(new TimeConditionRuntimeBlockFactory(clock));
            design.RegisterBlockFactory(new TimeFadeBlockFactory());
            runtime.RegisterBlockFactory(new TimeFadeRuntimeBlockFactory());
            design.RegisterBlockFactory(new SourceDesignFactory());
            runtime.RegisterBlockFactory(new SourceFactory());
            adapter = new EngineRuntimeAdapter(design, runtime);
            // As at the program's start: the scheduler starts last, once every factory is registered.
            scheduler.Initialize();
            tab = design.CreateTab("Main").TabIdentifier;
        }

        public void Dispose()
        {
            // Blocks made by the runtime alone are no designer's; they go before the adapter stops.
            foreach (var block in runtimeOnly)
                block.DestroyInternal();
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

        private DesignTimeBlock Create(IBlockType type)
        {
            return (DesignTimeBlock)design.CreateDesignTimeBlock(type, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
        }

        /// <summary>One source block per input of the block, each connected to its input port.</summary>
        private SourceBlock[] ConnectSources(DesignTimeBlock block, IPortDescriptor sourcePort)
        {
            var sources = new SourceBlock[block.InterchangeableInputs.Count];
            for (int i = 0; i < sources.Length; i++)
            {
                var source = Create(SourceType);
                Assert.NotNull(source.GetPort(sourcePort).Connect((IDesignTimePort)block.InterchangeableInputs[i].CurrentContent));
                sources[i] = (SourceBlock)runtime.FindBlock(source.Id);
            }
            return sources;
        }

        private static object Shown(IDesignTimeBlock block, IPortDescriptor port)
        {
            return ((IDesignTimeDataPort)block.GetPort(port)).CurrentRuntimeValue;
        }

        [Fact]
        public void LogicGateIsTrueOnlyWhileEveryInputIsTrueAndCanBeInverted()
        {
            var gate = Create(LogicGateBlocks.Type);
            Assert.Equal(new[] { "A", "B" }, gate.InterchangeableInputs.Select(i => i.Identifier));

            var inputs = ConnectSources(gate, BoolOut);
            inputs[0].Emit(true);
            inputs[1].Emit(true);
            Assert.True(WaitFor(() => Equals(Shown(gate, LogicGateBlocks.OutputPortDescriptor), true)), "A and B are true");

            inputs[1].Emit(false);
            Assert.True(WaitFor(() => Equals(Shown(gate, LogicGateBlocks.OutputPortDescriptor), false)), "B is false");

            gate.SetPropertyValue(LogicGateBlocks.InvertOutputDescriptor, true);
            inputs[0].Emit(false);
            Assert.True(WaitFor(() => Equals(Shown(gate, LogicGateBlocks.OutputPortDescriptor), true)), "the inverted gate");
        }

        [Fact]
        public void InvertingTheLogicGateFlipsItsOutputWithoutANewInput()
        {
            var gate = Create(LogicGateBlocks.Type);
            var inputs = ConnectSources(gate, BoolOut);
            inputs[0].Emit(true);
            inputs[1].Emit(true);
            Assert.True(WaitFor(() => Equals(Shown(gate, LogicGateBlocks.OutputPortDescriptor), true)), "A and B are true");

            gate.SetPropertyValue(LogicGateBlocks.InvertOutputDescriptor, true);
            Assert.True(WaitFor(() => Equals(Shown(gate, LogicGateBlocks.OutputPortDescriptor), false)), "the inverted gate, inputs unchanged");
        }

        [Fact]
        public void LogicGateInputsSetAsFixedValuesInTheDesignerCountToo()
        {
            var gate = Create(LogicGateBlocks.Type);
            var inputs = ConnectSources(gate, BoolOut);
            inputs[0].Emit(true);
            var fixedInput = gate.InterchangeableInputs[1];
            fixedInput.CurrentContentType = InterchangeableInputType.Property;

            ((IDesignTimeBlockProperty)fixedInput.CurrentContent).Value = true;
            Assert.True(WaitFor(() => Equals(Shown(gate, LogicGateBlocks.OutputPortDescriptor), true)), "A from its port, B fixed to true");

            ((IDesignTimeBlockProperty)fixedInput.CurrentContent).Value = false;
            Assert.True(WaitFor(() => Equals(Shown(gate, LogicGateBlocks.OutputPortDescriptor), false)), "B fixed to false");
        }

        [Fact]
        public void LogicGateKeepsAtLeastTwoInputs()
        {
            var gate = Create(LogicGateBlocks.Type);
            gate.SetPropertyValue(LogicGateBlocks.InputCountDescriptor, 4L);
            Assert.Equal(new[] { "A", "B", "C", "D" }, gate.InterchangeableInputs.Select(i => i.Identifier));

            gate.SetPropertyValue(LogicGateBlocks.InputCountDescriptor, 1L);
            Assert.Equal(2L, gate.GetPropertyValue(LogicGateBlocks.InputCountDescriptor));
        }

        [Fact]
        public void CustomExpressionGetsAnInputPerVariableAndComputesItsResult()
        {
            var math = Create(CustomMathBlockDescriptor.Type);
            math.SetPropertyValue(CustomMathBlockDescriptor.ExpressionProperty, "a * b + max(a, 1)");
            Assert.Equal(new[] { "a", "b" }, math.InterchangeableInputs.Select(i => i.Identifier).OrderBy(n => n));
            Assert.Equal("a * b + max(a, 1)", math.TargetDisplayName);

            var inputs = ConnectSources(math, DoubleOut);
            var a = math.InterchangeableInputs.Select(i => i.Identifier).ToList().IndexOf("a");
            inputs[a].Emit(3.0);
            inputs[1 - a].Emit(4.0);
            Assert.True(WaitFor(() => Equals(Shown(math, CustomMathBlockDescriptor.Outport), 15.0)), "3 * 4 + max(3, 1)");
        }

        [Fact]
        public void CustomExpressionWithUnbalancedBracketsIsRefused()
        {
            var math = Create(CustomMathBlockDescriptor.Type);
            math.SetPropertyValue(CustomMathBlockDescriptor.ExpressionProperty, "x - y");

            try
            {
                math.SetPropertyValue(CustomMathBlockDescriptor.ExpressionProperty, "(x - y");
            }
            catch (Exception)
            {
                // a refused value may also be reported by throwing
            }

            Assert.Equal("x - y", math.GetPropertyValue(CustomMathBlockDescriptor.ExpressionProperty));
            Assert.Equal(new[] { "x", "y" }, math.InterchangeableInputs.Select(i => i.Identifier).OrderBy(n => n));
        }

        /// <summary>A daily time trigger from 08:00 to 18:00 whose trigger output runs a time condition.</summary>
        private (TimeConditionRuntimeBlock, DesignTimeBlock) CreateDailyTriggerDrivingCondition()
        {
            var trigger = Create(TimeTriggerBlock.Type);
            trigger.SetPropertyValue(TimeConfigurableBlock.PropertyPeriod, Period.Daily);
            trigger.SetPropertyValue(TimeConfigurableBlock.PropertyDayPeriod, 1L);
            trigger.SetPropertyValue(TimeConfigurableBlock.PropertyDayPeriodStart, new DateTime(2026, 1, 1));
            trigger.SetPropertyValue(TimeConfigurableBlock.PropertyStartTime, new DateTime(1, 1, 1, 8, 0, 0));
            trigger.SetPropertyValue(TimeConfigurableBlock.PropertyEndTime, new DateTime(1, 1, 1, 18, 0, 0));

            var condition = Create(TimeConditionBlock.Type);
            condition.SetPropertyValue(TimeConfigurableBlock.PropertyPeriod, Period.Daily);
            condition.SetPropertyValue(TimeConfigurableBlock.PropertyDayPeriod, 1L);
            condition.SetPropertyValue(TimeConfigurableBlock.PropertyStartTime, new DateTime(1, 1, 1, 8, 0, 0));
            condition.SetPropertyValue(TimeConfigurableBlock.PropertyEndTime, new DateTime(1, 1, 1, 18, 0, 0));
            Assert.NotNull(trigger.GetPort(TimeTriggerBlock.Trigger).Connect(condition.GetPort(TimeConditionBlock.Trigger)));
            return ((TimeConditionRuntimeBlock)runtime.FindBlock(condition.Id), condition);
        }

        [Fact]
        public void TimeTriggerFiresOnceInsideItsDailyWindowAndDrivesTheConnectedBlock()
        {
            var (runs, condition) = CreateDailyTriggerDrivingCondition();
            int fired = 0;
            runs.TimeEvt += (s, e) => Interlocked.Increment(ref fired);

            Assert.True(WaitFor(() => Equals(Shown(condition, TimeConditionBlock.Result), true)), "the trigger at noon did not run the condition");
            Thread.Sleep(500);
            Assert.Equal(1, fired);
        }

        [Fact]
        public void TimeTriggerStaysQuietOutsideItsWindowAndFiresOnEnteringIt()
        {
            clock.Now = new DateTime(2026, 1, 10, 19, 0, 0);
            var (runs, condition) = CreateDailyTriggerDrivingCondition();
            int fired = 0;
            runs.TimeEvt += (s, e) => Interlocked.Increment(ref fired);

            Thread.Sleep(500);
            Assert.Equal(0, fired);
            Assert.NotEqual(true, Shown(condition, TimeConditionBlock.Result));

            clock.Now = new DateTime(2026, 1, 11, 8, 0, 30);
            Assert.True(WaitFor(() => Equals(Shown(condition, TimeConditionBlock.Result), true)), "entering the window did not fire");
            Thread.Sleep(500);
            Assert.Equal(1, fired);
        }

        [Fact]
        public void TimeConditionHoldsAfterMidnightInAWindowOverMidnight()
        {
            clock.Now = new DateTime(2026, 1, 11, 2, 0, 0);
            var condition = Create(TimeConditionBlock.Type);
            condition.SetPropertyValue(TimeConfigurableBlock.PropertyPeriod, Period.Daily);
            condition.SetPropertyValue(TimeConfigurableBlock.PropertyStartTime, new DateTime(1, 1, 1, 22, 0, 0));
            condition.SetPropertyValue(TimeConfigurableBlock.PropertyEndTime, new DateTime(1, 1, 1, 6, 0, 0));
            ((RuntimeEventInPort)runtime.FindBlock(condition.Id).FindPort(TimeConditionBlock.Trigger.Identifier)).ReceiveEvent(null);

            Assert.True(WaitFor(() => Equals(Shown(condition, TimeConditionBlock.Result), true)), "02:00 is not inside 22:00-06:00");
        }

        /// <summary>
        /// A time fader as the runtime builds it: its fixed ports and properties from its type, and
        /// its minimum, maximum and fade time inputs as properties (their defaults 0, 100 and 5 s).
        /// </summary>
        private RuntimeBlock CreateFader(double fadeTime)
        {
            var initializer = new Initializer();
            var fader = runtime.Create(initializer, TimeFadeBlock.Type, Guid.NewGuid(), null, WorkflowScheduleModes.Unspecified, Guid.Empty);
            fader.AddProperty(TimeFadeBlock.MinValueInterchangeableInput.PropertyDescriptor);
            fader.AddProperty(TimeFadeBlock.MaxValueInterchangeableInput.PropertyDescriptor);
            fader.AddProperty(TimeFadeBlock.FadeTimeInterchangeableInput.PropertyDescriptor);
            ((RuntimeBlockProperty<double>)fader.FindProperty("FadeTimeInSeconds")).Value = fadeTime;
            initializer.Complete();
            runtimeOnly.Add(fader);
            return fader;
        }

        private static double Value(RuntimeBlock block, string port)
        {
            return ((RuntimeDataPort<double>)block.FindPort(port)).CurrentValue;
        }

        /// <summary>The designer's fixed value of one of the fader's inputs.</summary>
        private static IDesignTimeBlockProperty FaderInput(DesignTimeBlock fader, InterchangeableInputDescriptor input)
        {
            return (IDesignTimeBlockProperty)fader.InterchangeableInputs.Single(i => i.Identifier == input.PropertyDescriptor.Identifier).CurrentContent;
        }

        [Fact]
        public void TimeFaderFadesUpToItsMaximumStepByStep()
        {
            var designed = Create(TimeFadeBlock.Type);
            FaderInput(designed, TimeFadeBlock.FadeTimeInterchangeableInput).Value = 0.5;
            var fader = runtime.FindBlock(designed.Id);
            double? valueAtStop = null;
            BlockTestBench.Listen(fader, TimeFadeBlock.FadeUpStoppedEventPort.Identifier, () => valueAtStop = Value(fader, "ResultValue"));
            ((RuntimeEventInPort)fader.FindPort(TimeFadeBlock.FadeUpEventPort.Identifier)).ReceiveEvent(null);

            Assert.True(WaitFor(() => Value(fader, "ResultValue") > 0 && Value(fader, "ResultValue") < 100), "no intermediate step");
            Assert.True(((RuntimeDataPort<bool>)fader.FindPort("IsFadingUp")).CurrentValue);
            Assert.True(WaitFor(() => Equals(Shown(designed, TimeFadeBlock.ResultValuePort), 100.0)), "the fade did not reach the maximum");
            Assert.Equal(0.0, Value(fader, "InvertedResultValue"));
            Assert.True(WaitFor(() => !((RuntimeDataPort<bool>)fader.FindPort("IsFadingUp")).CurrentValue));
            Assert.True(WaitFor(() => valueAtStop != null), "the fade did not report its stop");
            Assert.Equal(100.0, valueAtStop);
        }

        [Fact]
        public void DesignerKeepsTheFadeTimeAboveItsMinimumAndTheBoundsInOrder()
        {
            var designed = Create(TimeFadeBlock.Type);
            FaderInput(designed, TimeFadeBlock.FadeTimeInterchangeableInput).Value = 0.14;
            Assert.Equal(TimeFadeBlock.MinimumFadeTime, FaderInput(designed, TimeFadeBlock.FadeTimeInterchangeableInput).Value);
            FaderInput(designed, TimeFadeBlock.FadeTimeInterchangeableInput).Value = 3.26;
            Assert.Equal(3.3, (double)FaderInput(designed, TimeFadeBlock.FadeTimeInterchangeableInput).Value, 9);

            FaderInput(designed, TimeFadeBlock.MinValueInterchangeableInput).Value = 150.0;
            Assert.Equal(100.0, FaderInput(designed, TimeFadeBlock.MinValueInterchangeableInput).Value);
        }

        [Fact]
        public void TimeFaderRefusesAMinimumAboveItsMaximum()
        {
            var fader = CreateFader(0.5);
            ((RuntimeBlockProperty<double>)fader.FindProperty("MinValue")).Value = 150.0;
            ((RuntimeEventInPort)fader.FindPort(TimeFadeBlock.ImmediateUpEventPort.Identifier)).ReceiveEvent(null);
            Assert.True(WaitFor(() => Value(fader, "ResultValue") == 100.0));

            ((RuntimeEventInPort)fader.FindPort(TimeFadeBlock.ImmediateDownEventPort.Identifier)).ReceiveEvent(null);
            Assert.True(WaitFor(() => Value(fader, "ResultValue") == 0.0), "the refused minimum was used");
        }

        [Fact]
        public void GateAndExpressionAreSavedWithTheShowAndComeBackWithTheirInputs()
        {
            // The designer's model alone, as the show file manager saves and loads it.
            var model = new DesignTimeWorkflowModel();
            model.RegisterBlockFactory(LogicGateBlockFactory.Instance);
            model.RegisterBlockFactory(CustomMathBlockFactory.Instance);
            var main = model.CreateTab("Main").TabIdentifier;
            Func<IBlockType, DesignTimeBlock> create = type => (DesignTimeBlock)model.CreateDesignTimeBlock(type, 0, 0, main, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            var gate = create(LogicGateBlocks.Type);
            gate.SetPropertyValue(LogicGateBlocks.InputCountDescriptor, 3L);
            gate.SetPropertyValue(LogicGateBlocks.InvertOutputDescriptor, true);
            var math = create(CustomMathBlockDescriptor.Type);
            math.SetPropertyValue(CustomMathBlockDescriptor.ExpressionProperty, "speed / 2");
            Assert.NotNull(math.GetPort(CustomMathBlockDescriptor.Outport).Connect((IDesignTimePort)create(CustomMathBlockDescriptor.Type).InterchangeableInputs[0].CurrentContent));

            var saved = (PersistentWorkflowModel)new PersistentModelWriter(model).SaveToPersistentModel();
            var serializer = new XmlSerializer(typeof(PersistentWorkflowModel));
            PersistentWorkflowModel loaded;
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, saved);
                using (var reader = new StringReader(writer.ToString()))
                    loaded = (PersistentWorkflowModel)serializer.Deserialize(reader);
            }

            var reloaded = new DesignTimeWorkflowModel();
            reloaded.RegisterBlockFactory(LogicGateBlockFactory.Instance);
            reloaded.RegisterBlockFactory(CustomMathBlockFactory.Instance);
            Assert.True(new PersistentModelReader(reloaded).LoadFromPersistentModel(loaded));

            var gateAgain = (DesignTimeBlock)reloaded.FindBlockByBlockId(gate.Id);
            Assert.Equal(new[] { "A", "B", "C" }, gateAgain.InterchangeableInputs.Select(i => i.Identifier));
            Assert.Equal(true, gateAgain.GetPropertyValue(LogicGateBlocks.InvertOutputDescriptor));
            var mathAgain = (DesignTimeBlock)reloaded.FindBlockByBlockId(math.Id);
            Assert.Equal("speed / 2", mathAgain.GetPropertyValue(CustomMathBlockDescriptor.ExpressionProperty));
            Assert.Equal(new[] { "speed" }, mathAgain.InterchangeableInputs.Select(i => i.Identifier));
            Assert.Single(mathAgain.GetPort(CustomMathBlockDescriptor.Outport).Connections);
        }
    }
}
