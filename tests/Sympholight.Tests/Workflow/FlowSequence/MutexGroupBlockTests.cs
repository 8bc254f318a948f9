using System;
using System.Collections.Generic;
using System.Linq;
using SympholightCore.Workflow.Blocks.Flow.Sequence;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Xunit;

namespace Sympholight.Tests.Workflow.FlowSequence
{
    /// <summary>
    /// The mutex group block as CoreLifetimeManager registers it (designer factory
    /// <c>A.MutexGroupBlockFactory</c>, runtime <c>MutexRuntimeBlockFactory</c>), joined by the
    /// program's adapter: its inputs play and step through the sequences of its target group.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class MutexGroupBlockTests : IDisposable
    {
        private readonly BlockTestBench bench = new BlockTestBench();
        private readonly DesignTimeContent content = new DesignTimeContent("Show");
        private readonly EngineCore engine;
        private readonly Guid tab;

        public MutexGroupBlockTests()
        {
            engine = new EngineCore(content);
            engine.RuntimeContent.Register(new SequenceFactory());
            engine.RuntimeContent.Register(new MutexGroupFactory());
            tab = bench.Design.CreateTab("Groups").TabIdentifier;
            bench.Design.RegisterBlockFactory(new A.MutexGroupBlockFactory(content, bench.Design));
            bench.Runtime.RegisterBlockFactory(new MutexRuntimeBlockFactory(engine.RuntimeContent, bench.Design));
        }

        public void Dispose()
        {
            bench.Dispose();
        }

        private MutexGroupImpl Group(int sequences, out IDesignTimeBlock block)
        {
            var group = content.CreateObject(Torverex.Content.Model.MutexGroup.Type);
            var list = new List<DesignTimeContentObject>();
            for (int i = 0; i < sequences; i++)
                list.Add(content.CreateObject(Sequence.Type));
            ((ObjectRefCollectionDesignTimeProperty)group.GetProperty(Torverex.Content.Model.MutexGroup.PropertySequences)).ReplaceCollection(list);
            block = bench.Design.CreateDesignTimeBlock(MutexGroupDescriptor.Descriptor, 0, 0, tab, group.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            return (MutexGroupImpl)engine.RuntimeContent.GetInstance(group.ID);
        }

        [Fact]
        public void PlayNextAndGotoStepThroughTheGroupsSequences()
        {
            IDesignTimeBlock block;
            var group = Group(3, out block);
            var sourceDesign = bench.Place(BlockTestBench.SourceType);
            Assert.NotNull(sourceDesign.GetPort(BlockTestBench.ValueOut).Connect(block.GetPort(MutexGroupDescriptor.Goto)));
            var running = Assert.IsType<MutexRuntimeBlock>(bench.Runtime.FindBlock(block.Id));
            var sequences = group.SequenceList;

            ((RuntimeEventInPort)running.FindPort(MutexGroupDescriptor.Play.Identifier)).ReceiveEvent(null);
            Assert.True(BlockTestBench.WaitFor(() => sequences[0].IsPlaying), "the group's first sequence did not play");

            ((RuntimeEventInPort)running.FindPort(MutexGroupDescriptor.NextSequenceItem.Identifier)).ReceiveEvent(null);
            Assert.True(BlockTestBench.WaitFor(() => sequences[1].IsPlaying && !sequences[0].IsActive), "the group did not go on to its second sequence");

            // the number is 1-based: 3 is the third sequence
            bench.Running<BlockTestBench.SourceBlock>(sourceDesign).Emit(3.0);
            Assert.True(BlockTestBench.WaitFor(() => sequences[2].IsPlaying && !sequences[1].IsActive), "going to sequence 3 did not play the third sequence");
        }

        [Fact]
        public void TheBlocksLoopSettingGoesToEachGroupItIsTurnedTo()
        {
            IDesignTimeBlock block, other;
            var first = Group(2, out block);
            var second = Group(2, out other);
            ((IDesignTimeBlockProperty)block.InterchangeableInputs.Single(x => x.Identifier == MutexGroupDescriptor.LoopSequenceProperty.Identifier).CurrentContent).Value = true;
            Assert.True(BlockTestBench.WaitFor(() => first.LoopGroup), "the loop setting did not reach the group");
            Assert.False(second.LoopGroup);

            block.TargetId = second.ID.ToString();
            Assert.True(BlockTestBench.WaitFor(() => second.LoopGroup), "the loop setting did not follow the block to its new group");
        }
    }
}
