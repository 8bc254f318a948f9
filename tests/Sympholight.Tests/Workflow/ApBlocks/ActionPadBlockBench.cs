using System;
using System.IO;
using System.Linq;
using SympholightCore.ActionPad;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Engine.Core;

namespace Sympholight.Tests.Workflow.ApBlocks
{
    /// <summary>
    /// Places the block of an ActionPad control of a show through a designer factory written for
    /// the tests (no file of this tree holds one for these blocks), lets the program's adapter
    /// mirror it into the runtime and hands the block, its running copy and the running control
    /// to the test; everything started is stopped afterwards.
    /// </summary>
    internal static class ActionPadBlockBench
    {
        private sealed class DesignBlock : TargetBasedDesignTimeBlock
        {
            public DesignBlock(IDesignTimeWorkflowModel owner, IBlockType type, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
                : base(owner, type, targetId, x, y, tab, id, mode, instance)
            {
            }
        }

        private sealed class DesignFactory : DesignTimeContentObjectBlockFactory
        {
            private readonly IBlockType type;

            public DesignFactory(IBlockType type, ContentClass control, DesignTimeContent content, IDesignTimeWorkflowModel model)
                : base(type, control, content, model, new HierarchyElement("ActionPad", control.Identifier, 0, 0, string.Empty, string.Empty))
            {
                this.type = type;
            }

            internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
            {
                return new DesignBlock(model, type, targetId, x, y, tab, id, mode, instance);
            }
        }

        /// <summary>
        /// Runs <paramref name="test"/> with the design block, the running block and the running
        /// control of a new control of <paramref name="control"/>.
        /// </summary>
        public static void Run(IBlockType type, ContentObjectType control, Func<EngineCore, IDesignTimeWorkflowModel, RuntimeBlockFactory> runtimeFactory, Action<DesignTimeBlock, RuntimeBlock, object> test)
        {
            SympholightInitialization.Initialize();
            var content = new DesignTimeContent("Show");
            var engine = new EngineCore(content);
            new ActionPadLibrary(content, engine.RuntimeContent, Path.GetTempPath());
            var target = content.CreateObject(control);
            var workflow = new DesignTimeWorkflowModel();
            var scheduler = new WorkflowScheduler();
            IoC.BootstrapApplication();
            var runtime = new RuntimeWorkflowModel(scheduler, null);
            scheduler.Initialize();
            var designFactory = new DesignFactory(type, control.ContentClass, content, workflow);
            try
            {
                workflow.RegisterBlockFactory(designFactory);
                runtime.RegisterBlockFactory(runtimeFactory(engine, workflow));
                var tab = workflow.CreateTab("Main").TabIdentifier;
                using (new EngineRuntimeAdapter(workflow, runtime, true))
                {
                    var block = (DesignTimeBlock)workflow.CreateDesignTimeBlock(type, 0, 0, tab, target.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    test(block, runtime.FindBlock(block.Id), engine.RuntimeContent.GetInstance(target.ID));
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

        /// <summary>Sets the interchangeable input <paramref name="input"/> of the block to a property holding <paramref name="value"/>.</summary>
        public static void SetProperty(DesignTimeBlock block, string input, object value)
        {
            var interchangeable = block.InterchangeableInputs.Single(x => x.Identifier == input);
            interchangeable.CurrentContentType = InterchangeableInputType.Property;
            ((IDesignTimeBlockProperty)interchangeable.CurrentContent).Value = value;
        }
    }
}
