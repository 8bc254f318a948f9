using System;
using System.Diagnostics;
using System.Threading;
using Autofac;
using SympholightCore.Workflow.Blocks.Data;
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
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class WorkflowEngineCollection
    {
        // The program's container is static (the engine resolves its timer from it): the tests
        // that build it run here, one at a time.
        public const string Name = "Workflow engine";
    }

    /// <summary>
    /// The runtime workflow as the program runs it: a model with its scheduler, blocks made by
    /// registered factories, a connection, and a value passed on by the scheduler's thread.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class WorkflowEngineTests : IDisposable
    {
        /// <summary>
        /// What the program's workflow registration provides to the runtime model.
        /// </summary>
        private sealed class TimerModule : Module
        {
            protected override void Load(ContainerBuilder builder)
            {
                builder.RegisterType<ThreadingTimer>().As<ITimer>();
            }
        }

        private static readonly DoublePortDescriptor ValueOut = new DoublePortDescriptor("value", "value", PortDirection.Out);
        private static readonly DoublePortDescriptor DoubleIn = new DoublePortDescriptor("in", "in", PortDirection.In);
        private static readonly DoublePortDescriptor DoubleOut = new DoublePortDescriptor("out", "out", PortDirection.Out);
        private static readonly IBlockType SourceType = new BlockType("test.source", "Source", false, new IPortDescriptor[] { ValueOut });
        private static readonly IBlockType DoublerType = new BlockType("test.doubler", "Doubler", false, new IPortDescriptor[] { DoubleIn, DoubleOut });
        private static readonly IBlockType SelfWaitingType = new BlockType("test.selfwaiting", "Self-waiting", false, new IPortDescriptor[] { DoubleIn, DoubleOut });
        /// <summary>
        /// An input the designer offers first as a whole number, on a block whose runtime form is
        /// the doubler with its input fixed to double.
        /// </summary>
        private static readonly InterchangeableInputDescriptor WholeNumberIn = new InterchangeableInputDescriptor(
            new DynamicPortDescriptor("in", "in", PortDirection.In, AllowedPortModes.Both, null, 1, 1, A.Int64BlockDataType.Instance, DoubleIn.DataType),
            new DoubleBlockPropertyDescriptor("in", "in", 0.0, WorkflowPropertyAccess.DesignTimeRuntimeReadable, string.Empty),
            InterchangeableInputType.Port);
        private static readonly IBlockType WholeNumberDoublerType = new BlockType("test.wholenumberdoubler", "Doubler", false, null, null, new[] { WholeNumberIn });
        private static readonly EventInPortDescriptor Tick = new EventInPortDescriptor("tick", "tick");
        /// <summary>An output that, as a constant's outputs do, asks for its block to run again when the workflow resumes.</summary>
        private static readonly DoublePortDescriptor CountOut = (DoublePortDescriptor)new DoublePortDescriptor("count", "count", PortDirection.Out)
            .AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
        private static readonly IBlockType CounterType = new BlockType("test.counter", "Counter", false, new IPortDescriptor[] { Tick, CountOut });
        private static readonly IBlockType RetryingType = new BlockType("test.retrying", "Retrying", false, new IPortDescriptor[] { DoubleIn });

        /// <summary>A block whose output the test sets, as a sensor block would.</summary>
        private sealed class SourceBlock : RuntimeBlock
        {
            public SourceBlock(RuntimeWorkflowModel owner, INotifyInitialized notify, Guid id)
                : base(owner, notify, SourceType, id, null, WorkflowScheduleModes.Unspecified, Guid.Empty)
            {
            }

            public void Emit(double value)
            {
                GetPort<double, double>(ValueOut).SetValueFromOwner(this, value);
            }

            /// <summary>Writes one of the block's settings as its owner.</summary>
            public void Write(RuntimeBlockProperty<double> property, double value)
            {
                property.UpdatePropertyFromOwner(_securityToken, value);
            }

            protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out System.Collections.Generic.List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
            {
                waitingForBlocks = null;
                return true;
            }
        }

        private static readonly DoubleBlockPropertyDescriptor Limit = new DoubleBlockPropertyDescriptor("limit", "limit", 0.0, WorkflowPropertyAccess.DesignTimeRuntimeReadable, string.Empty);

        /// <summary>A setting that takes no value below zero, as a block refuses a write its state does not allow.</summary>
        private sealed class LimitProperty : RuntimeBlockProperty<double>
        {
            public LimitProperty(RuntimeBlock owner)
                : base(owner, Limit, 0.0)
            {
            }

            public override double Value
            {
                get { return base.Value; }
                set
                {
                    if (value < 0)
                        throw new ArgumentOutOfRangeException(nameof(value));
                    base.Value = value;
                }
            }
        }

        /// <summary>A block that writes twice its input to its output.</summary>
        private sealed class DoublerBlock : RuntimeBlock
        {
            public DoublerBlock(RuntimeWorkflowModel owner, INotifyInitialized notify, Guid id)
                : base(owner, notify, DoublerType, id, null, WorkflowScheduleModes.Unspecified, Guid.Empty)
            {
            }

            public double Output
            {
                get { return GetPort<double, double>(DoubleOut).CurrentValue; }
            }

            protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out System.Collections.Generic.List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
            {
                waitingForBlocks = null;
                GetPort<double, double>(DoubleOut).SetValueFromOwner(this, 2 * GetPort<double, double>(DoubleIn).CurrentValue);
                return true;
            }
        }

        /// <summary>A doubler that, on its first run, asks to wait for itself, a predecessor the scheduler cannot add.</summary>
        private sealed class SelfWaitingBlock : RuntimeBlock
        {
            public SelfWaitingBlock(RuntimeWorkflowModel owner, INotifyInitialized notify, Guid id)
                : base(owner, notify, SelfWaitingType, id, null, WorkflowScheduleModes.Unspecified, Guid.Empty)
            {
            }

            public volatile bool Waited;

            public double Output
            {
                get { return GetPort<double, double>(DoubleOut).CurrentValue; }
            }

            protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out System.Collections.Generic.List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
            {
                waitingForBlocks = null;
                if (!Waited)
                {
                    waitingForBlocks = new System.Collections.Generic.List<RuntimeBlock> { this };
                    Waited = true;
                    return true;
                }
                GetPort<double, double>(DoubleOut).SetValueFromOwner(this, 2 * GetPort<double, double>(DoubleIn).CurrentValue);
                return true;
            }
        }

        /// <summary>A block that counts its runs at its output.</summary>
        private sealed class CounterBlock : RuntimeBlock
        {
            public CounterBlock(RuntimeWorkflowModel owner, INotifyInitialized notify, Guid id)
                : base(owner, notify, CounterType, id, null, WorkflowScheduleModes.Unspecified, Guid.Empty)
            {
            }

            public double Output
            {
                get { return GetPort<double, double>(CountOut).CurrentValue; }
            }

            protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out System.Collections.Generic.List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
            {
                waitingForBlocks = null;
                GetPort<double, double>(CountOut).SetValueFromOwner(this, Output + 1);
                return true;
            }
        }

        /// <summary>A block whose first run fails and asks to run again after the current update.</summary>
        private sealed class RetryingBlock : RuntimeBlock
        {
            public RetryingBlock(RuntimeWorkflowModel owner, INotifyInitialized notify, Guid id)
                : base(owner, notify, RetryingType, id, null, WorkflowScheduleModes.Unspecified, Guid.Empty)
            {
            }

            public int Runs;

            protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out System.Collections.Generic.List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
            {
                waitingForBlocks = null;
                if (Interlocked.Increment(ref Runs) > 1)
                    return true;
                blockRequestedReschedule = true;
                return false;
            }
        }

        private sealed class Factory : RuntimeBlockFactory
        {
            private readonly Func<RuntimeWorkflowModel, INotifyInitialized, Guid, RuntimeBlock> create;

            public Factory(IBlockType type, Func<RuntimeWorkflowModel, INotifyInitialized, Guid, RuntimeBlock> create)
                : base(type)
            {
                this.create = create;
            }

            internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializationTarget, Guid blockId, object configuration, WorkflowScheduleModes scheduleMode, Guid parentId)
            {
                return create(workflowModel, initializationTarget, blockId);
            }
        }

        /// <summary>The designer's form of the test blocks, made by the registered factories.</summary>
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

        /// <summary>Fires the blocks' initialization once the test has wired them up.</summary>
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
        private readonly RuntimeWorkflowModel model;

        public WorkflowEngineTests()
        {
            SympholightInitialization.Initialize();
            IoC.BootstrapApplication();
            scheduler.Initialize();
            model = new RuntimeWorkflowModel(scheduler, null);
            model.RegisterBlockFactory(new Factory(SourceType, (m, n, id) => new SourceBlock(m, n, id)));
            model.RegisterBlockFactory(new Factory(DoublerType, (m, n, id) => new DoublerBlock(m, n, id)));
        }

        public void Dispose()
        {
            model.Clear();
            model.Dispose();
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

        private (SourceBlock, DoublerBlock) CreateConnectedBlocks()
        {
            var initializer = new Initializer();
            var source = (SourceBlock)model.Create(initializer, SourceType, Guid.NewGuid(), null, WorkflowScheduleModes.Unspecified, Guid.Empty);
            var doubler = (DoublerBlock)model.Create(initializer, DoublerType, Guid.NewGuid(), null, WorkflowScheduleModes.Unspecified, Guid.Empty);
            Assert.True(source.Connect("value", doubler, "in"));
            initializer.Complete();
            return (source, doubler);
        }

        [Fact]
        public void ValueSetAtAnOutputIsPassedOnAndTheConnectedBlockRuns()
        {
            var (source, doubler) = CreateConnectedBlocks();

            source.Emit(21.0);

            Assert.True(WaitFor(() => doubler.Output == 42.0), "the doubler did not run on the new value");
            Assert.Same(doubler, model.FindBlock(doubler.Id));
        }

        [Fact]
        public void BlockWaitingOnlyForItselfLeavesTheSchedulerRunning()
        {
            model.RegisterBlockFactory(new Factory(SelfWaitingType, (m, n, id) => new SelfWaitingBlock(m, n, id)));
            var initializer = new Initializer();
            var source = (SourceBlock)model.Create(initializer, SourceType, Guid.NewGuid(), null, WorkflowScheduleModes.Unspecified, Guid.Empty);
            var block = (SelfWaitingBlock)model.Create(initializer, SelfWaitingType, Guid.NewGuid(), null, WorkflowScheduleModes.Unspecified, Guid.Empty);
            Assert.True(source.Connect("value", block, "in"));
            initializer.Complete();

            source.Emit(1.0);
            Assert.True(WaitFor(() => block.Waited));
            source.Emit(21.0);

            Assert.True(WaitFor(() => block.Output == 42.0), "the scheduler stopped after the block asked to wait for itself");
        }

        [Fact]
        public void FailedBlockAskingToResumeRunsOnceMore()
        {
            model.RegisterBlockFactory(new Factory(RetryingType, (m, n, id) => new RetryingBlock(m, n, id)));
            var initializer = new Initializer();
            var source = (SourceBlock)model.Create(initializer, SourceType, Guid.NewGuid(), null, WorkflowScheduleModes.Unspecified, Guid.Empty);
            var block = (RetryingBlock)model.Create(initializer, RetryingType, Guid.NewGuid(), null, WorkflowScheduleModes.Unspecified, Guid.Empty);
            Assert.True(source.Connect("value", block, "in"));
            initializer.Complete();

            source.Emit(1.0);

            Assert.True(WaitFor(() => Volatile.Read(ref block.Runs) >= 2), "the failed block did not run again");
            Thread.Sleep(200);
            Assert.Equal(2, Volatile.Read(ref block.Runs));
        }

        [Fact]
        public void RemovedBlockLeavesNoConnectionAtTheBlocksItFed()
        {
            var initializer = new Initializer();
            var source = (SourceBlock)model.Create(initializer, SourceType, Guid.NewGuid(), null, WorkflowScheduleModes.Unspecified, Guid.Empty);
            var first = (DoublerBlock)model.Create(initializer, DoublerType, Guid.NewGuid(), null, WorkflowScheduleModes.Unspecified, Guid.Empty);
            var second = (DoublerBlock)model.Create(initializer, DoublerType, Guid.NewGuid(), null, WorkflowScheduleModes.Unspecified, Guid.Empty);
            Assert.True(source.Connect("value", first, "in"));
            Assert.True(source.Connect("value", second, "in"));
            initializer.Complete();

            model.Remove(source);

            Assert.Empty(first.FindPort("in").Connections);
            Assert.Empty(second.FindPort("in").Connections);
        }

        [Fact]
        public void PausedWorkflowPassesNothingOnUntilResumed()
        {
            var (source, doubler) = CreateConnectedBlocks();
            model.RegisterBlockFactory(new Factory(CounterType, (m, n, id) => new CounterBlock(m, n, id)));
            var initializer = new Initializer();
            var counter = (CounterBlock)model.Create(initializer, CounterType, Guid.NewGuid(), null, WorkflowScheduleModes.Unspecified, Guid.Empty);
            initializer.Complete();
            scheduler.Pause();
            Assert.True(WaitFor(() => model.WorkflowPaused));

            source.Emit(5.0);
            ((RuntimeEventInPort)counter.FindPort("tick")).ReceiveEvent(null);
            Thread.Sleep(200);
            Assert.Equal(0.0, doubler.Output);
            Assert.Equal(0.0, counter.Output);

            scheduler.Resume();
            // The counter's output asks for the block to run on resume, so the event that came
            // while paused is taken then.
            Assert.True(WaitFor(() => counter.Output == 1.0), "the counter did not run on resume");
            source.Emit(6.0);
            Assert.True(WaitFor(() => doubler.Output == 12.0));
        }

        [Fact]
        public void DesignedWorkflowIsBuiltAtRuntimeRunsAndShowsItsValues()
        {
            var design = new DesignTimeWorkflowModel();
            design.RegisterBlockFactory(new DesignFactory(SourceType));
            design.RegisterBlockFactory(new DesignFactory(DoublerType));
            using (new EngineRuntimeAdapter(design, model))
            {
                var tab = design.CreateTab("Main").TabIdentifier;
                var sourceDesign = design.CreateDesignTimeBlock(SourceType, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                var doublerDesign = design.CreateDesignTimeBlock(DoublerType, 100, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                Assert.NotNull(sourceDesign.GetPort(ValueOut).Connect(doublerDesign.GetPort(DoubleIn)));

                var source = (SourceBlock)model.FindBlock(sourceDesign.Id);
                var doubler = (DoublerBlock)model.FindBlock(doublerDesign.Id);
                source.Emit(21.0);

                Assert.True(WaitFor(() => doubler.Output == 42.0), "the designed connection does not carry the value");
                var shown = (IDesignTimeDataPort)doublerDesign.GetPort(DoubleOut);
                Assert.True(WaitFor(() => Equals(shown.CurrentRuntimeValue, 42.0)), "the designer does not show the runtime value");

                // A block whose designer input is typed otherwise than its fixed runtime port is
                // built with that port as it is.
                design.RegisterBlockFactory(new DesignFactory(WholeNumberDoublerType));
                model.RegisterBlockFactory(new Factory(WholeNumberDoublerType, (m, n, id) => new DoublerBlock(m, n, id)));
                var wholeNumberDesign = design.CreateDesignTimeBlock(WholeNumberDoublerType, 200, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                Assert.Same(DoubleIn, model.FindBlock(wholeNumberDesign.Id).FindPort("in").PortDescriptor);

                // The end of a silent update (a show reload) builds the same blocks anew.
                design.BeginSilentUpdate();
                Assert.True(design.EndSilentUpdate());
                source = (SourceBlock)model.FindBlock(sourceDesign.Id);
                source.Emit(10.0);
                Assert.True(WaitFor(() => Equals(shown.CurrentRuntimeValue, 20.0)), "the rebuilt workflow does not carry and show the value");

                Assert.True(design.RemoveDesignTimeBlock(doublerDesign));
                Assert.Null(model.FindBlock(doublerDesign.Id));
            }
        }

        [Fact]
        public void TimeConditionTellsWhetherNowLiesInItsDailyWindow()
        {
            var clock = new FixedClock { Now = new DateTime(2026, 1, 10, 12, 0, 0) };
            var design = new DesignTimeWorkflowModel();
            design.RegisterBlockFactory(new SympholightCore.Workflow.FactoryImpl.TimeConditionBlockFactory(clock));
            model.RegisterBlockFactory(new TimeConditionRuntimeBlockFactory(clock));
            using (new EngineRuntimeAdapter(design, model))
            {
                var tab = design.CreateTab("Main").TabIdentifier;
                var block = (DesignTimeBlock)design.CreateDesignTimeBlock(TimeConditionBlock.Type, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                block.SetPropertyValue(TimeConfigurableBlock.PropertyPeriod, Period.Daily);
                block.SetPropertyValue(TimeConfigurableBlock.PropertyDayPeriod, 1L);
                block.SetPropertyValue(TimeConfigurableBlock.PropertyStartTime, new DateTime(1, 1, 1, 8, 0, 0));
                block.SetPropertyValue(TimeConfigurableBlock.PropertyEndTime, new DateTime(1, 1, 1, 18, 0, 0));
                var result = (IDesignTimeDataPort)block.GetPort(TimeConditionBlock.Result);
                var trigger = (RuntimeEventInPort)model.FindBlock(block.Id).FindPort(TimeConditionBlock.Trigger.Identifier);

                trigger.ReceiveEvent(null);
                Assert.True(WaitFor(() => Equals(result.CurrentRuntimeValue, true)), "noon is inside 08:00-18:00");
                Assert.True(WaitFor(() => block.TargetDisplayName?.StartsWith("Next run: " + new DateTime(2026, 1, 11).ToShortDateString()) == true), "the designer is not told the next run");

                block.SetPropertyValue(TimeConditionBlock.PropertyInvert, true);
                trigger.ReceiveEvent(null);
                Assert.True(WaitFor(() => Equals(result.CurrentRuntimeValue, false)), "the inverted condition still reports true");
            }
        }

        [Fact]
        public void SettingRefusedToItsOwnerStaysClosedToOtherWriters()
        {
            var source = (SourceBlock)model.Create(new Initializer(), SourceType, Guid.NewGuid(), null, WorkflowScheduleModes.Unspecified, Guid.Empty);
            var limit = new LimitProperty(source);
            source.Write(limit, 5.0);
            Assert.Throws<ArgumentOutOfRangeException>(() => source.Write(limit, -1.0));

            Assert.Throws<UnauthorizedAccessException>(() => limit.Value = 7.0);
            Assert.Equal(5.0, limit.Value);
            source.Write(limit, 6.0);
            Assert.Equal(6.0, limit.Value);
        }

        [Fact]
        public void OnlyOneFactoryPerBlockType()
        {
            Assert.Throws<ArgumentException>(() => model.RegisterBlockFactory(new Factory(SourceType, (m, n, id) => new SourceBlock(m, n, id))));
        }
    }
}
