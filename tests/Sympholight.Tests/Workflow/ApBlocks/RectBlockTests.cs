using System;
using System.IO;
using System.Linq;
using SympholightCore.ActionPad;
using SympholightCore.Workflow.Blocks.Basic;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using Torverex.OldRenderEngine.Engine.Core;
using Xunit;

namespace Sympholight.Tests.Workflow.ApBlocks
{
    /// <summary>
    /// The rectangle block of an ActionPad colour picker as the program's factory makes it,
    /// mirrored by the program's adapter from the designer into the runtime: its visibility
    /// property goes to the picker of the running show, and its colour outputs follow the picker.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class RectBlockTests
    {
        private sealed class PickerDesignBlock : TargetBasedDesignTimeBlock
        {
            public PickerDesignBlock(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
                : base(owner, DRS.K, targetId, x, y, tab, id, mode, instance)
            {
            }
        }

        /// <summary>The designer side, which no file of this tree holds: a block per colour picker of the show.</summary>
        private sealed class PickerDesignFactory : DesignTimeContentObjectBlockFactory
        {
            public PickerDesignFactory(DesignTimeContent content, IDesignTimeWorkflowModel model)
                : base(DRS.K, ApColorPicker.Class, content, model, new HierarchyElement("ActionPad", "Rectangle", 0, 0, string.Empty, string.Empty))
            {
            }

            internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
            {
                return new PickerDesignBlock(model, targetId, x, y, tab, id, mode, instance);
            }
        }

        [Fact]
        public void RectBlockHidesItsPickerAndGivesThePickersColour()
        {
            SympholightInitialization.Initialize();
            var content = new DesignTimeContent("Show");
            var engine = new EngineCore(content);
            new ActionPadLibrary(content, engine.RuntimeContent, Path.GetTempPath());
            var picker = content.CreateObject(ApColorPicker.Type);
            var workflow = new DesignTimeWorkflowModel();
            var scheduler = new WorkflowScheduler();
            IoC.BootstrapApplication();
            var runtime = new RuntimeWorkflowModel(scheduler, null);
            scheduler.Initialize();
            var designFactory = new PickerDesignFactory(content, workflow);
            try
            {
                workflow.RegisterBlockFactory(designFactory);
                runtime.RegisterBlockFactory(new RectBlockFactory(engine.RuntimeContent, workflow));
                var tab = workflow.CreateTab("Main").TabIdentifier;
                using (new EngineRuntimeAdapter(workflow, runtime, true))
                {
                    var block = (DesignTimeBlock)workflow.CreateDesignTimeBlock(DRS.K, 0, 0, tab, picker.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    var running = Assert.IsType<RectBlock>(runtime.FindBlock(block.Id));
                    var control = Assert.IsType<ApColorPickerImpl>(engine.RuntimeContent.GetInstance(picker.ID));
                    var visible = block.InterchangeableInputs.Single(x => x.Identifier == DRS.biv.Identifier);
                    visible.CurrentContentType = InterchangeableInputType.Property;
                    ((IDesignTimeBlockProperty)visible.CurrentContent).Value = false;

                    Assert.True(BlockTestBench.WaitFor(() => !control.GetPropertyValue(ApRect.PropertyVisible)), "the picker was not hidden");

                    var red = (RuntimeDataPort<long>)running.FindPort(DRS.O.Identifier);
                    Assert.True(BlockTestBench.WaitFor(() =>
                    {
                        // the block takes no colour from its picker in its first 200 ms: the picker changes until one comes through
                        control.SetPropertyValue(ApBasicColorPicker.PropertyColor, new ProPhotoColor(0f, 0f, 0f, 1f));
                        control.SetPropertyValue(ApBasicColorPicker.PropertyColor, new ProPhotoColor(1f, 0f, 0f, 1f));
                        return red.CurrentValue == 255;
                    }), "the red output did not follow the picker's colour");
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
