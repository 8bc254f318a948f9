using System;
using System.IO;
using System.Linq;
using SympholightCore.ActionPad;
using SympholightCore.Workflows.Blocks.ImageAP;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Engine.Core;
using Xunit;

namespace Sympholight.Tests.Workflow.ApBlocks
{
    /// <summary>
    /// The image block of an ActionPad image as the program's factory makes it, mirrored by the
    /// program's adapter from the designer into the runtime: its visibility property goes to the
    /// image of the running show, and its visibility output follows the image.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class ImageApBlockTests
    {
        private sealed class ImageDesignBlock : TargetBasedDesignTimeBlock
        {
            public ImageDesignBlock(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
                : base(owner, BlockDescriptors.ImageAP, targetId, x, y, tab, id, mode, instance)
            {
            }
        }

        /// <summary>The designer side, which no file of this tree holds: a block per image of the show.</summary>
        private sealed class ImageDesignFactory : DesignTimeContentObjectBlockFactory
        {
            public ImageDesignFactory(DesignTimeContent content, IDesignTimeWorkflowModel model)
                : base(BlockDescriptors.ImageAP, ApImage.Class, content, model, new HierarchyElement("ActionPad", "ImageAP", 0, 0, string.Empty, string.Empty))
            {
            }

            internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
            {
                return new ImageDesignBlock(model, targetId, x, y, tab, id, mode, instance);
            }
        }

        [Fact]
        public void ImageBlockHidesItsImageAndFollowsItsVisibility()
        {
            SympholightInitialization.Initialize();
            var content = new DesignTimeContent("Show");
            var engine = new EngineCore(content);
            new ActionPadLibrary(content, engine.RuntimeContent, Path.GetTempPath());
            var image = content.CreateObject(ApImage.Type);
            var library = Path.Combine(Path.GetTempPath(), "imageap-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(library);
            var workflow = new DesignTimeWorkflowModel();
            var scheduler = new WorkflowScheduler();
            IoC.BootstrapApplication();
            var runtime = new RuntimeWorkflowModel(scheduler, null);
            scheduler.Initialize();
            var designFactory = new ImageDesignFactory(content, workflow);
            try
            {
                workflow.RegisterBlockFactory(designFactory);
                runtime.RegisterBlockFactory(new ImageAPBlockDescriptorBase(engine.RuntimeContent, workflow, new MediaManager(library)));
                var tab = workflow.CreateTab("Main").TabIdentifier;
                using (new EngineRuntimeAdapter(workflow, runtime, true))
                {
                    var block = (DesignTimeBlock)workflow.CreateDesignTimeBlock(BlockDescriptors.ImageAP, 0, 0, tab, image.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    var running = Assert.IsType<ImageAPBlock>(runtime.FindBlock(block.Id));
                    var control = Assert.IsType<ImageControl>(engine.RuntimeContent.GetInstance(image.ID));
                    var visible = block.InterchangeableInputs.Single(x => x.Identifier == BlockDescriptors.ImageAPIsVisible.Identifier);
                    visible.CurrentContentType = InterchangeableInputType.Property;
                    ((IDesignTimeBlockProperty)visible.CurrentContent).Value = false;

                    Assert.True(BlockTestBench.WaitFor(() => !control.GetPropertyValue(ApRect.PropertyVisible)), "the image was not hidden");

                    var isVisible = (RuntimeDataPort<bool>)running.FindPort(BlockDescriptors.ImageAPIsVisiblePort.Identifier);
                    control.UpdatedVisible(true);
                    Assert.True(BlockTestBench.WaitFor(() => isVisible.CurrentValue), "the visibility output did not follow the image");
                }
            }
            finally
            {
                designFactory.Dispose();
                runtime.Clear();
                runtime.Dispose();
                scheduler.Deinitialize();
                IoC.Dispose();
                Directory.Delete(library, true);
            }
        }
    }
}
