using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using SympholightCore.Workflow.Blocks.Sequence.SequenceControl;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Torverex.Base;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Xunit;

namespace Sympholight.Tests.Workflow.SequenceCues
{
    /// <summary>
    /// The cue-navigation block of the workflow: its event inputs move its target sequence to the
    /// next or previous cue of the playing sequence, and its output follows the current cue (numbered from 1).
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class SequenceCueControlBlockTests
    {
        /// <summary>Designer side of the block (the program registers only its runtime factory).</summary>
        private sealed class CueDesignBlock : TargetBasedDesignTimeBlock
        {
            public CueDesignBlock(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
                : base(owner, SequenceControl.Descriptor, targetId, x, y, tab, id, mode, instance)
            {
            }
        }

        private sealed class CueDesignFactory : DesignTimeBlockFactory
        {
            public CueDesignFactory() : base(SequenceControl.Descriptor, null)
            {
            }

            public override bool CreatesInstanceBasedBlocks => false;

            internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
            {
                return new CueDesignBlock(owner, targetId, x, y, tab, id, mode, instance);
            }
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
        public void NextAndPreviousCueMoveTheSequenceAndTheCueOutputFollows()
        {
            SympholightInitialization.Initialize();
            var content = new DesignTimeContent("Show");
            var engine = new EngineCore(content);
            engine.RuntimeContent.Register(new SequenceFactory());
            engine.RuntimeContent.Register(new SequenceCueFactory());
            var intro = content.CreateObject(Torverex.Content.Model.Sequence.Type);
            var cues = new List<DesignTimeContentObject>();
            for (int i = 0; i < 3; i++)
            {
                var cue = content.CreateObject(SequenceCue.Type);
                cue.SetPropertyValue(SequenceCue.PropertyLength, 1000000L);
                cues.Add(cue);
            }
            ((ObjectRefCollectionDesignTimeProperty)intro.GetProperty(Torverex.Content.Model.Sequence.PropertyCues)).ReplaceCollection(cues);
            var workflow = new DesignTimeWorkflowModel();
            var tab = workflow.CreateTab("Main").TabIdentifier;
            var scheduler = new WorkflowScheduler();
            IoC.BootstrapApplication();
            scheduler.Initialize();
            var runtime = new RuntimeWorkflowModel(scheduler, null);
            try
            {
                workflow.RegisterBlockFactory(new CueDesignFactory());
                runtime.RegisterBlockFactory(new SequenceControlRuntimeBlockFactory(engine.RuntimeContent, workflow));
                using (new EngineRuntimeAdapter(workflow, runtime, true))
                {
                    var block = workflow.CreateDesignTimeBlock(SequenceControl.Descriptor, 0, 0, tab, intro.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    var running = Assert.IsType<SequenceControlRuntimeBlock>(runtime.FindBlock(block.Id));
                    var sequence = (SequenceImpl)engine.RuntimeContent.GetInstance(intro.ID);
                    var cue = (RuntimeDataPort<long>)running.FindPort(SequenceControl.PortSequenceCueOut.Identifier);
                    int changes = 0, staleChanges = 0;
                    BlockTestBench.Listen(running, SequenceControl.EventSequenceCueChanged.Identifier, () =>
                    {
                        if (cue.CurrentValue != sequence.CurrentCueIndex + 1)
                            Interlocked.Increment(ref staleChanges);
                        Interlocked.Increment(ref changes);
                    });
                    sequence.Play();
                    Assert.True(WaitFor(() => cue.CurrentValue == 1L), "the cue output does not show the first cue");

                    ((RuntimeEventInPort)running.FindPort(SequenceControl.PortNextCue.Identifier)).ReceiveEvent(null);
                    ((RuntimeEventInPort)running.FindPort(SequenceControl.PortNextCue.Identifier)).ReceiveEvent(null);
                    Assert.True(WaitFor(() => sequence.CurrentCueIndex == 2), "the sequence did not go on by two cues");
                    Assert.True(WaitFor(() => cue.CurrentValue == 3L), "the cue output did not follow");

                    ((RuntimeEventInPort)running.FindPort(SequenceControl.PortPreviousCue.Identifier)).ReceiveEvent(null);
                    Assert.True(WaitFor(() => sequence.CurrentCueIndex == 1 && cue.CurrentValue == 2L), "the sequence did not go back one cue");
                    Assert.True(changes > 0, "no cue-changed event");
                    Assert.Equal(0, staleChanges);
                }
            }
            finally
            {
                runtime.Clear();
                runtime.Dispose();
                scheduler.Deinitialize();
                IoC.Dispose();
            }
        }
    }
}
