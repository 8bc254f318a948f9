using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SympholightCore.Workflow.Blocks.Render.SequenceControl;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Torverex.Base;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Xunit;

namespace Sympholight.Tests.Workflow.BlocksMisc
{
    /// <summary>
    /// The sequence blocks of the workflow as CoreLifetimeManager registers them: the designer
    /// offers the show's sequences, trigger points and mutex groups as block targets, and the
    /// sequence-control block made by the designer's factory plays and stops the engine's
    /// sequence of its target.
    /// </summary>
    [Collection("Workflow engine")]
    public class SequenceBlockTests : IDisposable
    {
        private readonly DesignTimeContent content = new DesignTimeContent("Show");
        private readonly EngineCore engine;
        private readonly DesignTimeWorkflowModel workflow;
        private readonly Guid tab;

        public SequenceBlockTests()
        {
            SympholightInitialization.Initialize();
            workflow = new DesignTimeWorkflowModel();
            engine = new EngineCore(content);
            engine.RuntimeContent.Register(new SequenceFactory());
            tab = workflow.CreateTab("Main").TabIdentifier;
        }

        public void Dispose()
        {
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
        public void DesignerOffersTheShowsSequencesTriggerPointsAndMutexGroupsAsTargets()
        {
            var sequence = content.CreateObject(Sequence.Type);
            sequence.SetPropertyValue(BaseContentClass.PropertyDisplayName, "Intro");
            var triggerPoint = content.CreateObject(SequenceTriggerPoint.Type);
            var group = content.CreateObject(MutexGroup.Type);
            var factories = new DesignTimeContentObjectBlockFactory[]
            {
                new A.SequenceStatusBlockFactory(content, workflow),
                new A.SequenceTriggerPointBlockFactory(content, workflow),
                new A.MutexGroupBlockFactory(content, workflow)
            };
            try
            {
                var objects = new[] { sequence, triggerPoint, group };
                for (int i = 0; i < factories.Length; i++)
                {
                    workflow.RegisterBlockFactory(factories[i]);
                    List<TargetInstance> targets;
                    Assert.True(workflow.AvailableTargetInstances.TryGetValue(factories[i].ManufacturedType, out targets));
                    Assert.Equal(objects[i].ID.ToString(), Assert.Single(targets).Id);
                    var block = workflow.CreateDesignTimeBlock(factories[i].ManufacturedType, 0, 0, tab, objects[i].ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    Assert.True(block.IsTargetValid);
                }
                Assert.Equal("Intro", workflow.AvailableTargetInstances[factories[0].ManufacturedType].Single().DisplayName);

                content.Remove(sequence);
                List<TargetInstance> left;
                Assert.True(!workflow.AvailableTargetInstances.TryGetValue(factories[0].ManufacturedType, out left) || left.Count == 0);
            }
            finally
            {
                foreach (var factory in factories)
                    factory.Dispose();
            }
        }

        /// <summary>Runs the body with the sequence-control block factories registered and the
        /// designer mirrored into a running workflow.</summary>
        private void WithControlBlocks(Action<RuntimeWorkflowModel> body)
        {
            var scheduler = new WorkflowScheduler();
            IoC.BootstrapApplication();
            scheduler.Initialize();
            var runtime = new RuntimeWorkflowModel(scheduler, null);
            var controlFactory = new A.SequenceControlBlockFactory(content, workflow);
            try
            {
                workflow.RegisterBlockFactory(controlFactory);
                runtime.RegisterBlockFactory(new SequenceControlRuntimeBlockFactory(engine.RuntimeContent, workflow));
                using (new EngineRuntimeAdapter(workflow, runtime, true))
                {
                    body(runtime);
                }
            }
            finally
            {
                runtime.Clear();
                runtime.Dispose();
                controlFactory.Dispose();
                scheduler.Deinitialize();
                IoC.Dispose();
            }
        }

        [Fact]
        public void SequenceControlBlockPlaysAndStopsItsSequenceAndShowsItsState()
        {
            var intro = content.CreateObject(Sequence.Type);
            WithControlBlocks(runtime =>
            {
                var block = workflow.CreateDesignTimeBlock(SequenceControl.Descriptor, 0, 0, tab, intro.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                var running = Assert.IsType<SequenceControlRuntimeBlock>(runtime.FindBlock(block.Id));
                var sequence = (SequenceImpl)engine.RuntimeContent.GetInstance(intro.ID);
                var state = (RuntimeDataPort<long>)running.FindPort(SequenceControl.PortPlaybackState.Identifier);
                Assert.Equal((long)PlaybackState.NotPlaying, state.CurrentValue);

                ((RuntimeEventInPort)running.FindPort(SequenceControl.PortPlay.Identifier)).ReceiveEvent(null);
                Assert.True(WaitFor(() => sequence.IsPlaying), "the sequence did not start");
                Assert.True(WaitFor(() => state.CurrentValue == (long)PlaybackState.Playing), "the state output did not follow");

                ((RuntimeEventInPort)running.FindPort(SequenceControl.PortStop.Identifier)).ReceiveEvent(null);
                Assert.True(WaitFor(() => !sequence.IsActive), "the sequence did not stop");
                Assert.True(WaitFor(() => state.CurrentValue == (long)PlaybackState.NotPlaying));
            });
        }

        [Fact]
        public void SequenceControlBlockShowsTheStateOfItsNewTarget()
        {
            var intro = content.CreateObject(Sequence.Type);
            var outro = content.CreateObject(Sequence.Type);
            WithControlBlocks(runtime =>
            {
                var block = workflow.CreateDesignTimeBlock(SequenceControl.Descriptor, 0, 0, tab, intro.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                var running = Assert.IsType<SequenceControlRuntimeBlock>(runtime.FindBlock(block.Id));
                var state = (RuntimeDataPort<long>)running.FindPort(SequenceControl.PortPlaybackState.Identifier);

                block.TargetId = outro.ID.ToString();
                ((RuntimeEventInPort)running.FindPort(SequenceControl.PortPlay.Identifier)).ReceiveEvent(null);
                Assert.True(WaitFor(() => state.CurrentValue == (long)PlaybackState.Playing), "the state output did not follow the new sequence");
                ((RuntimeEventInPort)running.FindPort(SequenceControl.PortStop.Identifier)).ReceiveEvent(null);
            });
        }
    }
}
