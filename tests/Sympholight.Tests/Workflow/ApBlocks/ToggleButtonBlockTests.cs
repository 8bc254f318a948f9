using System;
using System.IO;
using A;
using SympholightCore.ActionPad;
using SympholightCore.Workflow.Model;
using Torverex.Base;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Engine.Core;
using Xunit;

namespace Sympholight.Tests.Workflow.ApBlocks
{
    /// <summary>
    /// The designer's block of an ActionPad toggle button as CoreLifetimeManager registers its
    /// factory: each toggle button of the show is a target, and the block placed on one carries
    /// the toggle button type's ports and inputs. No runtime block of that type is in the tree.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class ToggleButtonBlockTests
    {
        [Fact]
        public void EachToggleButtonOfTheShowIsATargetOfABlockWithTheToggleButtonPorts()
        {
            SympholightInitialization.Initialize();
            var content = new DesignTimeContent("Show");
            var engine = new EngineCore(content);
            new ActionPadLibrary(content, engine.RuntimeContent, Path.GetTempPath());
            var toggle = content.CreateObject(ApToggleButton.Type);
            var workflow = new DesignTimeWorkflowModel();
            using (var factory = new ActionPadToggleButtonBlockFactory(content, workflow))
            {
                workflow.RegisterBlockFactory(factory);
                Assert.Contains(workflow.AvailableTargetInstances[ActionPadToggleButtonBlockDescriptors.Definition], t => t.Id == toggle.ID.ToString());

                var tab = workflow.CreateTab("Main").TabIdentifier;
                var block = workflow.CreateDesignTimeBlock(factory.ManufacturedType, 0, 0, tab, toggle.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);

                Assert.IsType<ActionPadToggleButtonDesignTimeBlock>(block);
                Assert.Equal(toggle.ID.ToString(), block.TargetId);
                Assert.NotNull(block.GetPort(ActionPadToggleButtonBlockDescriptors.FirstEventOutput));
                Assert.NotNull(block.GetPort(ActionPadToggleButtonBlockDescriptors.SecondEventOutput));
            }
        }
    }
}
