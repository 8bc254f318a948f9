using System;
using System.IO;
using System.Linq;
using SympholightCore.ActionPad;
using SympholightCore.ContentEditing.Workflow.Engine.Blocks.ActionPad.Controls.ApLabel;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Configuration;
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
    /// The label block of an ActionPad label as the program's factory makes it, mirrored by the
    /// program's adapter from the designer into the runtime: its text property goes to the label
    /// of the running show, and its text output follows the label.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class LabelBlockTests
    {
        private sealed class LabelDesignBlock : TargetBasedDesignTimeBlock
        {
            public LabelDesignBlock(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
                : base(owner, WApLabelConfiguration.Instance, targetId, x, y, tab, id, mode, instance)
            {
            }
        }

        /// <summary>The designer side, which no file of this tree holds: a block per label of the show.</summary>
        private sealed class LabelDesignFactory : DesignTimeContentObjectBlockFactory
        {
            public LabelDesignFactory(DesignTimeContent content, IDesignTimeWorkflowModel model)
                : base(WApLabelConfiguration.Instance, ApLabel.Class, content, model, new HierarchyElement("ActionPad", "Label", 0, 0, string.Empty, string.Empty))
            {
            }

            internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
            {
                return new LabelDesignBlock(model, targetId, x, y, tab, id, mode, instance);
            }
        }

        [Fact]
        public void LabelBlockSetsTheTextOfItsLabelAndFollowsIt()
        {
            SympholightInitialization.Initialize();
            var content = new DesignTimeContent("Show");
            var engine = new EngineCore(content);
            new ActionPadLibrary(content, engine.RuntimeContent, Path.GetTempPath());
            var label = content.CreateObject(ApLabel.Type);
            var workflow = new DesignTimeWorkflowModel();
            var scheduler = new WorkflowScheduler();
            IoC.BootstrapApplication();
            var runtime = new RuntimeWorkflowModel(scheduler, null);
            scheduler.Initialize();
            var designFactory = new LabelDesignFactory(content, workflow);
            try
            {
                workflow.RegisterBlockFactory(designFactory);
                runtime.RegisterBlockFactory(new WfbApLabelConfigurationFactory(engine.RuntimeContent, workflow, new NoShows(), engine));
                var tab = workflow.CreateTab("Main").TabIdentifier;
                using (new EngineRuntimeAdapter(workflow, runtime, true))
                {
                    var block = (DesignTimeBlock)workflow.CreateDesignTimeBlock(WApLabelConfiguration.Instance, 0, 0, tab, label.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    var running = Assert.IsType<WfbApLabelConfiguration>(runtime.FindBlock(block.Id));
                    var control = Assert.IsType<A.RLS>(engine.RuntimeContent.GetInstance(label.ID));
                    var text = block.InterchangeableInputs.Single(x => x.Identifier == WApLabelConfiguration.Text.Identifier);
                    text.CurrentContentType = InterchangeableInputType.Property;
                    ((IDesignTimeBlockProperty)text.CurrentContent).Value = "Open";

                    Assert.True(BlockTestBench.WaitFor(() => control.GetPropertyValue(ApLabel.PropertyText) == "Open"), "the text did not reach the label");

                    var current = (RuntimeDataPort<string>)running.FindPort(WApLabelConfiguration.TextOutput.Identifier);
                    control.SetPropertyValue(ApLabel.PropertyText, "Closed");
                    Assert.True(BlockTestBench.WaitFor(() => current.CurrentValue == "Closed"), "the text output did not follow the label");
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
