using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base;

namespace Sympholight.Tests.Workflow
{
    /// <summary>
    /// The program's designer and runtime workflow models joined by its adapter, as the block tests
    /// drive them: a source block whose outputs the test sets, as a sensor block would, and a sink
    /// block that counts the events it receives. Blocks of which the program registers only the
    /// runtime factory get a plain design block of their type. Tests using it run in
    /// <see cref="WorkflowEngineCollection"/>.
    /// </summary>
    internal sealed class BlockTestBench : IDisposable
    {
        public static readonly BoolPortDescriptor SwitchOut = new BoolPortDescriptor("switch", "switch", PortDirection.Out);
        public static readonly DoublePortDescriptor ValueOut = new DoublePortDescriptor("value", "value", PortDirection.Out);
        public static readonly StringPortDescriptor TextOut = new StringPortDescriptor("text", "text", PortDirection.Out);
        public static readonly IBlockType SourceType = new BlockType("test.benchsource", "Source", false, new IPortDescriptor[] { SwitchOut, ValueOut, TextOut });
        public static readonly EventInPortDescriptor EventIn = new EventInPortDescriptor("in", "in");
        public static readonly IBlockType SinkType = new BlockType("test.benchsink", "Sink", false, new IPortDescriptor[] { EventIn });

        /// <summary>A block whose outputs the test sets.</summary>
        public sealed class SourceBlock : RuntimeBlock
        {
            public SourceBlock(RuntimeWorkflowModel owner, INotifyInitialized notify, Guid id, object designBlock, WorkflowScheduleModes mode, Guid instance)
                : base(owner, notify, SourceType, id, designBlock, mode, instance)
            {
            }

            public void Emit(bool value) => GetPort<bool, bool>(SwitchOut).SetValueFromOwner(this, value);

            public void Emit(double value) => GetPort<double, double>(ValueOut).SetValueFromOwner(this, value);

            public void Emit(string value) => GetPort<string, string>(TextOut).SetValueFromOwner(this, value);

            protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
            {
                waitingForBlocks = null;
                return true;
            }
        }

        /// <summary>A block that counts the events it receives.</summary>
        public sealed class SinkBlock : RuntimeBlock
        {
            public int Events;

            /// <summary>Called as each event reaches the sink, before the sink runs.</summary>
            public Action Reached;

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

            protected override bool OnEventOccured(IncomingEvents evt, Queue<IncomingEvents> incommingEventQueue)
            {
                Reached?.Invoke();
                return true;
            }
        }

        private sealed class BenchFactory : RuntimeBlockFactory
        {
            public BenchFactory(IBlockType type) : base(type)
            {
            }

            internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized notify, Guid id, object designBlock, WorkflowScheduleModes mode, Guid instance)
            {
                if (ManufacturedType == SourceType)
                    return new SourceBlock(model, notify, id, designBlock, mode, instance);
                return new SinkBlock(model, notify, id, designBlock, mode, instance);
            }
        }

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
        private readonly EngineRuntimeAdapter adapter;
        private readonly Guid tab;
        private double nextX;

        public DesignTimeWorkflowModel Design { get; }

        public RuntimeWorkflowModel Runtime { get; }

        /// <param name="runtimeFactories">the program's runtime factories of the blocks under test;
        /// each block gets a plain design block of its type</param>
        public BlockTestBench(params RuntimeBlockFactory[] runtimeFactories)
        {
            SympholightInitialization.Initialize();
            IoC.BootstrapApplication();
            Design = new DesignTimeWorkflowModel();
            Runtime = new RuntimeWorkflowModel(scheduler, null);
            foreach (var type in new[] { SourceType, SinkType })
            {
                Design.RegisterBlockFactory(new DesignFactory(type));
                Runtime.RegisterBlockFactory(new BenchFactory(type));
            }
            foreach (var factory in runtimeFactories)
            {
                Design.RegisterBlockFactory(new DesignFactory(factory.ManufacturedType));
                Runtime.RegisterBlockFactory(factory);
            }
            adapter = new EngineRuntimeAdapter(Design, Runtime);
            scheduler.Initialize();
            tab = Design.CreateTab("Main").TabIdentifier;
        }

        /// <summary>Places a block of the type in the designer, beside the ones placed before.</summary>
        public DesignTimeBlock Place(IBlockType type)
        {
            nextX += 100;
            return (DesignTimeBlock)Design.CreateDesignTimeBlock(type, nextX, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
        }

        /// <summary>The running block of a designer block.</summary>
        public T Running<T>(IDesignTimeBlock block) where T : RuntimeBlock => (T)Runtime.FindBlock(block.Id);

        /// <summary>
        /// A sink on one of the block's event outputs, made by the factory alone (no designer block,
        /// not kept in the model): the callback runs as the block fires the event, so what it reads
        /// is what the block shows at that moment.
        /// </summary>
        public static SinkBlock Listen(RuntimeBlock block, string eventOut, Action reached)
        {
            var sink = (SinkBlock)new BenchFactory(SinkType).CreateRuntimeBlock(block.Owner, null, Guid.NewGuid(), null, WorkflowScheduleModes.Unspecified, Guid.Empty);
            sink.Reached = reached;
            sink.Connect(EventIn.Identifier, block, eventOut);
            return sink;
        }

        /// <summary>Waits at most five seconds for the condition.</summary>
        public static bool WaitFor(Func<bool> condition)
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

        public void Dispose()
        {
            adapter.Dispose();
            Runtime.Clear();
            Runtime.Dispose();
            scheduler.Deinitialize();
            IoC.Dispose();
        }
    }
}
