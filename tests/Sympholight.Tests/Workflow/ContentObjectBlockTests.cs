using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Xunit;

namespace Sympholight.Tests.Workflow
{
    /// <summary>
    /// Blocks bound to a content object of the show (here a sequence): the designer offers the
    /// show's sequences as targets, and the running block acts on the engine's object of its
    /// target.
    /// </summary>
    [Collection("Workflow engine")]
    public class ContentObjectBlockTests : IDisposable
    {
        private static readonly IBlockType SequenceBlockType = new BlockType("contentblock.sequence", "Sequence", false, new IPortDescriptor[0]);

        private sealed class SequenceDesignBlock : TargetBasedDesignTimeBlock
        {
            public SequenceDesignBlock(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
                : base(owner, SequenceBlockType, targetId, x, y, tab, id, mode, instance)
            {
            }
        }

        private sealed class SequenceBlockFactory : DesignTimeContentObjectBlockFactory
        {
            public SequenceBlockFactory(DesignTimeContent content, IDesignTimeWorkflowModel model)
                : base(SequenceBlockType, Sequence.Class, content, model, new HierarchyElement("Content", "Sequence", 0, 0, string.Empty, string.Empty))
            {
            }

            internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
            {
                return new SequenceDesignBlock(model, targetId, x, y, tab, id, mode, instance);
            }
        }

        private sealed class SequenceRuntimeBlock : ContentObjectRuntimeBlock<SequenceImpl>
        {
            public SequenceRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notify, RuntimeContent content, Guid id, WorkflowScheduleModes mode, Guid instance, string targetId)
                : base(owner, notify, SequenceBlockType, content, id, null, mode, instance, targetId)
            {
            }

            public readonly List<Tuple<SequenceImpl, SequenceImpl>> Changes = new List<Tuple<SequenceImpl, SequenceImpl>>();

            public SequenceImpl Sequence => RuntimeContentObject;

            protected override void OnContentObjectChanged(SequenceImpl oldContentObject, SequenceImpl newContentObject)
            {
                Changes.Add(Tuple.Create(oldContentObject, newContentObject));
            }

            protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
            {
                waitingForBlocks = null;
                return true;
            }
        }

        /// <summary>As the program's content block factories do: the runtime block takes the design block's target.</summary>
        private sealed class SequenceRuntimeFactory : RuntimeBlockFactory
        {
            private readonly RuntimeContent content;
            private readonly IDesignTimeWorkflowModel design;

            public SequenceRuntimeFactory(RuntimeContent content, IDesignTimeWorkflowModel design) : base(SequenceBlockType)
            {
                this.content = content;
                this.design = design;
            }

            internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializationTarget, Guid blockId, object configuration, WorkflowScheduleModes scheduleMode, Guid parentId)
            {
                return new SequenceRuntimeBlock(workflowModel, initializationTarget, content, blockId, scheduleMode, parentId, design.FindBlockByBlockId(blockId).TargetId);
            }
        }

        private readonly DesignTimeContent content = new DesignTimeContent("Show");
        private readonly EngineCore engine;
        private readonly DesignTimeWorkflowModel workflow = new DesignTimeWorkflowModel();
        private readonly SequenceBlockFactory factory;
        private readonly Guid tab;

        public ContentObjectBlockTests()
        {
            SympholightInitialization.Initialize();
            engine = new EngineCore(content);
            engine.RuntimeContent.Register(new SequenceFactory());
            factory = new SequenceBlockFactory(content, workflow);
            workflow.RegisterBlockFactory(factory);
            tab = workflow.CreateTab("Main").TabIdentifier;
        }

        public void Dispose()
        {
            factory.Dispose();
        }

        private DesignTimeContentObject NewSequence(string name)
        {
            var sequence = content.CreateObject(Sequence.Type);
            sequence.SetPropertyValue(BaseContentClass.PropertyDisplayName, name);
            return sequence;
        }

        private TargetInstance Target(DesignTimeContentObject sequence)
        {
            List<TargetInstance> targets;
            return workflow.AvailableTargetInstances.TryGetValue(SequenceBlockType, out targets) ? targets.SingleOrDefault(t => t.Id == sequence.ID.ToString()) : null;
        }

        [Fact]
        public void ShowsSequencesAreOfferedAsTargetsUnderTheirNames()
        {
            var intro = NewSequence("Intro");
            var block = workflow.CreateDesignTimeBlock(SequenceBlockType, 0, 0, tab, intro.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            Assert.Equal("Intro", Target(intro).DisplayName);
            Assert.True(block.IsTargetValid);

            intro.SetPropertyValue(BaseContentClass.PropertyDisplayName, "Opening");
            Assert.Equal("Opening", Target(intro).DisplayName);
            Assert.Equal("Opening", block.TargetDisplayName);

            content.Remove(intro);
            Assert.Null(Target(intro));
            Assert.False(block.IsTargetValid);
        }

        [Fact]
        public void BlockKeepsItsSequenceWhenTheShowsContentIsLoadedAgain()
        {
            var intro = NewSequence("Intro");
            var block = workflow.CreateDesignTimeBlock(SequenceBlockType, 0, 0, tab, intro.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);

            // A show load empties the content and creates its objects again under their ids.
            content.Clear();
            Assert.Null(Target(intro));
            Assert.False(block.IsTargetValid);
            var reloaded = content.CreateObject(Sequence.Type, intro.ID);
            reloaded.SetPropertyValue(BaseContentClass.PropertyDisplayName, "Intro");

            Assert.Equal("Intro", Target(reloaded).DisplayName);
            Assert.True(block.IsTargetValid);
            Assert.Equal(intro.ID.ToString(), block.TargetId);
        }

        [Fact]
        public void RunningBlockActsOnTheEnginesObjectOfItsTargetAndFollowsANewTarget()
        {
            var first = NewSequence("First");
            var second = NewSequence("Second");
            var scheduler = new WorkflowScheduler();
            IoC.BootstrapApplication();
            scheduler.Initialize();
            var runtime = new RuntimeWorkflowModel(scheduler, null);
            try
            {
                runtime.RegisterBlockFactory(new SequenceRuntimeFactory(engine.RuntimeContent, workflow));
                using (new EngineRuntimeAdapter(workflow, runtime, true))
                {
                    var block = workflow.CreateDesignTimeBlock(SequenceBlockType, 0, 0, tab, first.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    var running = Assert.IsType<SequenceRuntimeBlock>(runtime.FindBlock(block.Id));
                    Assert.Same(engine.RuntimeContent.GetInstance(first.ID), running.Sequence);

                    block.TargetId = second.ID.ToString();

                    Assert.Same(engine.RuntimeContent.GetInstance(second.ID), running.Sequence);
                    var change = Assert.Single(running.Changes);
                    Assert.Same(engine.RuntimeContent.GetInstance(first.ID), change.Item1);
                    Assert.Same(running.Sequence, change.Item2);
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
