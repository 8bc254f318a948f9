using System;
using System.Diagnostics;
using System.Threading;
using SympholightCore.Workflow.Blocks.Outputs;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Torverex.Base;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Xunit;

namespace Sympholight.Tests.Workflow.Outputs
{
    /// <summary>
    /// The sequence renderer block, made by the designer's sequence block factory: values arriving
    /// on its inputs go to the sequence its design-time block targets.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class SequenceRendererBlockTests
    {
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
        public void PriorityAndLoopInputsAreAppliedToTheTargetSequence()
        {
            SympholightInitialization.Initialize();
            var content = new DesignTimeContent("Show");
            var engine = new EngineCore(content);
            engine.RuntimeContent.Register(new SequenceFactory());
            var intro = content.CreateObject(Torverex.Content.Model.Sequence.Type);
            var workflow = new DesignTimeWorkflowModel();
            var tab = workflow.CreateTab("Main").TabIdentifier;
            var scheduler = new WorkflowScheduler();
            IoC.BootstrapApplication();
            scheduler.Initialize();
            var runtime = new RuntimeWorkflowModel(scheduler, null);
            var designFactory = new A.SequenceBlockFactory(content, workflow);
            try
            {
                workflow.RegisterBlockFactory(designFactory);
                runtime.RegisterBlockFactory(new SequenceRendererFactory(engine.RuntimeContent, workflow));
                using (new EngineRuntimeAdapter(workflow, runtime, true))
                {
                    var block = workflow.CreateDesignTimeBlock(SequenceRendererType.Type, 0, 0, tab, intro.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    var renderer = Assert.IsType<SequenceRenderer>(runtime.FindBlock(block.Id));
                    var sequence = (SequenceImpl)engine.RuntimeContent.GetInstance(intro.ID);

                    ((RuntimeDataPort)renderer.FindPort(SequenceRendererType.iosInPriority.Identifier)).SetValueFromApi(7L, 0);
                    ((RuntimeDataPort)renderer.FindPort(SequenceRendererType.iosInLoop.Identifier)).SetValueFromApi(true, 0);

                    Assert.True(WaitFor(() => sequence.Priority == 7), "the priority did not reach the sequence");
                    Assert.True(WaitFor(() => sequence.IsLooping), "the loop input did not reach the sequence");
                }
            }
            finally
            {
                runtime.Clear();
                runtime.Dispose();
                designFactory.Dispose();
                scheduler.Deinitialize();
                IoC.Dispose();
            }
        }
    }
}
