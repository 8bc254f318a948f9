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
using Torverex.OldRenderEngine.Engine.Core;
using Xunit;

namespace Sympholight.Tests.Workflow.ApBlocks
{
    /// <summary>
    /// The image block of an ActionPad web frame as the program's factory makes it, mirrored by
    /// the program's adapter from the designer into the runtime: its address property goes to the
    /// frame of the running show, and its address output follows the frame.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class ImageBlockTests
    {
        private sealed class FrameDesignBlock : TargetBasedDesignTimeBlock
        {
            public FrameDesignBlock(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
                : base(owner, ORS.K, targetId, x, y, tab, id, mode, instance)
            {
            }
        }

        /// <summary>The designer side, which no file of this tree holds: a block per web frame of the show.</summary>
        private sealed class FrameDesignFactory : DesignTimeContentObjectBlockFactory
        {
            public FrameDesignFactory(DesignTimeContent content, IDesignTimeWorkflowModel model)
                : base(ORS.K, ApIFrame.Class, content, model, new HierarchyElement("ActionPad", "Image", 0, 0, string.Empty, string.Empty))
            {
            }

            internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
            {
                return new FrameDesignBlock(model, targetId, x, y, tab, id, mode, instance);
            }
        }

        [Fact]
        public void ImageBlockSetsTheAddressOfItsFrameAndFollowsIt()
        {
            SympholightInitialization.Initialize();
            var content = new DesignTimeContent("Show");
            var engine = new EngineCore(content);
            new ActionPadLibrary(content, engine.RuntimeContent, Path.GetTempPath());
            var frame = content.CreateObject(ApIFrame.Type);
            var workflow = new DesignTimeWorkflowModel();
            var scheduler = new WorkflowScheduler();
            IoC.BootstrapApplication();
            var runtime = new RuntimeWorkflowModel(scheduler, null);
            scheduler.Initialize();
            var designFactory = new FrameDesignFactory(content, workflow);
            try
            {
                workflow.RegisterBlockFactory(designFactory);
                runtime.RegisterBlockFactory(new ImageBlockFactory(engine.RuntimeContent, workflow));
                var tab = workflow.CreateTab("Main").TabIdentifier;
                using (new EngineRuntimeAdapter(workflow, runtime, true))
                {
                    var block = (DesignTimeBlock)workflow.CreateDesignTimeBlock(ORS.K, 0, 0, tab, frame.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    var running = Assert.IsType<ImageBlock>(runtime.FindBlock(block.Id));
                    var control = Assert.IsType<IFrameControl>(engine.RuntimeContent.GetInstance(frame.ID));
                    var url = block.InterchangeableInputs.Single(x => x.Identifier == ORS.biy.Identifier);
                    url.CurrentContentType = InterchangeableInputType.Property;
                    ((IDesignTimeBlockProperty)url.CurrentContent).Value = "http://frame.test/a";

                    Assert.True(BlockTestBench.WaitFor(() => control.GetPropertyValue(ApIFrame.PropertyUrl) == "http://frame.test/a"), "the address did not reach the frame");

                    var current = (RuntimeDataPort<string>)running.FindPort(ORS.biz.Identifier);
                    control.UpdatedSource("http://frame.test/b");
                    Assert.True(BlockTestBench.WaitFor(() => current.CurrentValue == "http://frame.test/b"), "the address output did not follow the frame");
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
