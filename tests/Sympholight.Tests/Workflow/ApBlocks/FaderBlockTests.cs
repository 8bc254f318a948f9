using System;
using System.IO;
using System.Linq;
using SympholightCore.ActionPad;
using SympholightCore.Workflow.Blocks;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Engine.Core;
using Xunit;

namespace Sympholight.Tests.Workflow.ApBlocks
{
    /// <summary>
    /// The rectangle visibility control block of an ActionPad fader as the program's factory makes
    /// it, mirrored by the program's adapter from the designer into the runtime: its visibility
    /// property goes to the fader of the running show, and its value output follows the fader.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class FaderBlockTests
    {
        private sealed class FaderDesignBlock : TargetBasedDesignTimeBlock
        {
            public FaderDesignBlock(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
                : base(owner, RectVisibilityControlBlockDescriptors.BlockKind, targetId, x, y, tab, id, mode, instance)
            {
            }
        }

        /// <summary>The designer side, which no file of this tree holds: a block per fader of the show.</summary>
        private sealed class FaderDesignFactory : DesignTimeContentObjectBlockFactory
        {
            public FaderDesignFactory(DesignTimeContent content, IDesignTimeWorkflowModel model)
                : base(RectVisibilityControlBlockDescriptors.BlockKind, ApSlider.Class, content, model, new HierarchyElement("ActionPad", "Fader", 0, 0, string.Empty, string.Empty))
            {
            }

            internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
            {
                return new FaderDesignBlock(model, targetId, x, y, tab, id, mode, instance);
            }
        }

        [Fact]
        public void FaderBlockHidesItsFaderAndGivesTheFadersValue()
        {
            SympholightInitialization.Initialize();
            var content = new DesignTimeContent("Show");
            var engine = new EngineCore(content);
            new ActionPadLibrary(content, engine.RuntimeContent, Path.GetTempPath());
            var fader = content.CreateObject(ApSlider.Type);
            var workflow = new DesignTimeWorkflowModel();
            var scheduler = new WorkflowScheduler();
            IoC.BootstrapApplication();
            var runtime = new RuntimeWorkflowModel(scheduler, null);
            scheduler.Initialize();
            var designFactory = new FaderDesignFactory(content, workflow);
            try
            {
                workflow.RegisterBlockFactory(designFactory);
                runtime.RegisterBlockFactory(new RectVisibilityControlBlockFactory(engine.RuntimeContent, workflow));
                var tab = workflow.CreateTab("Main").TabIdentifier;
                using (new EngineRuntimeAdapter(workflow, runtime, true))
                {
                    var block = (DesignTimeBlock)workflow.CreateDesignTimeBlock(RectVisibilityControlBlockDescriptors.BlockKind, 0, 0, tab, fader.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    var running = Assert.IsType<RectVisibilityControlBlock>(runtime.FindBlock(block.Id));
                    var control = Assert.IsType<ApSliderImpl>(engine.RuntimeContent.GetInstance(fader.ID));
                    var visible = block.InterchangeableInputs.Single(x => x.Identifier == RectVisibilityControlBlockDescriptors.InputVisible.Identifier);
                    visible.CurrentContentType = InterchangeableInputType.Property;
                    ((IDesignTimeBlockProperty)visible.CurrentContent).Value = false;

                    Assert.True(BlockTestBench.WaitFor(() => !control.GetPropertyValue(ApRect.PropertyVisible)), "the fader was not hidden");

                    var value = (RuntimeDataPort<double>)running.FindPort(RectVisibilityControlBlockDescriptors.PortFaderValue.Identifier);
                    control.SetPropertyValue(ApSlider.PropertyFaderValue, 42d);
                    Assert.True(BlockTestBench.WaitFor(() => value.CurrentValue == 42d), "the value output did not follow the fader");
                }
            }
            finally
            {
                designFactory.Dispose();
                runtime.Clear();
                runtime.Dispose();
                scheduler.Deinitialize();
                IoC.Dispose();
            }
        }
    }
}
