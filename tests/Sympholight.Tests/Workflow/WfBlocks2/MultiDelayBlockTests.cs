using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Torverex.Base;
using Xunit;

namespace Sympholight.Tests.Workflow.WfBlocks2
{
    /// <summary>
    /// The multi-delay block as the program builds it: the designer's block from its factory,
    /// mirrored by the program's adapter into the runtime, where the runtime block steps through
    /// its outputs, one hold time after the other.
    /// </summary>
    [Collection("Workflow engine")]
    public class MultiDelayBlockTests : IDisposable
    {
        private readonly WorkflowScheduler scheduler = new WorkflowScheduler();
        private readonly RuntimeWorkflowModel runtime;
        private readonly DesignTimeWorkflowModel design;
        private readonly EngineRuntimeAdapter adapter;
        private readonly Guid tab;

        public MultiDelayBlockTests()
        {
            SympholightInitialization.Initialize();
            IoC.BootstrapApplication();
            design = new DesignTimeWorkflowModel();
            runtime = new RuntimeWorkflowModel(scheduler, null);
            design.RegisterBlockFactory(MultiDelayBlockModelFactory.Default);
            runtime.RegisterBlockFactory(A.MultiDelayRuntimeBlockFactory.Instance);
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
        public void TriggerStepsThroughTheOutputValuesOneHoldTimeEach()
        {
            var block = (DesignTimeBlock)design.CreateDesignTimeBlock(MultiDelayBlock.Type, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            // A new block has outputs 0, 1 and 2, each held 1 s; their values set in the designer.
            for (int i = 0; i < 3; i++)
            {
                var input = block.InterchangeableInputs.Single(x => x.Identifier == MultiDelayBlock.CreateValueInputDescriptorIdentifier(i));
                ((IDesignTimeBlockProperty)input.CurrentContent).Value = 10L * (i + 1);
            }

            var running = runtime.FindBlock(block.Id);
            var valueOut = (RuntimeDataPort)running.FindPort(MultiDelayBlock.ValueOutPort.Identifier);
            Func<int, bool> state = i => ((RuntimeDataPort<bool>)running.FindPort(MultiDelayBlock.CreateStatePortDescriptorIdentifier(i))).CurrentValue;

            ((RuntimeEventInPort)running.FindPort(MultiDelayBlock.TriggerPort.Identifier)).ReceiveEvent(null);

            Assert.True(WaitFor(() => Equals(valueOut.GetCurrentValue(), 10L) && state(0)), "the first output did not start");
            Assert.False(state(1));
            Assert.True(WaitFor(() => Equals(valueOut.GetCurrentValue(), 20L) && state(1)), "the second output did not follow its hold time");
            Assert.False(state(0));
        }
    }
}
