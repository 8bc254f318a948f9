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
    /// Places the block of an ActionPad control of a show through the program's designer factory,
    /// lets the program's adapter mirror it into the runtime and hands the block, its running copy
    /// and the running control to the test; everything started is stopped afterwards.
    /// </summary>
    internal static class ActionPadBlockBench
    {
        /// <summary>
        /// Runs <paramref name="test"/> with the design block, the running block and the running
        /// control of a new control of <paramref name="control"/>.
        /// </summary>
        public static void Run(ContentObjectType control, Func<DesignTimeContent, IDesignTimeWorkflowModel, DesignTimeContentObjectBlockFactory> designFactory, Func<EngineCore, IDesignTimeWorkflowModel, RuntimeBlockFactory> runtimeFactory, Action<DesignTimeBlock, RuntimeBlock, object> test)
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
            var factory = designFactory(content, workflow);
            try
            {
                workflow.RegisterBlockFactory(factory);
                runtime.RegisterBlockFactory(runtimeFactory(engine, workflow));
                var tab = workflow.CreateTab("Main").TabIdentifier;
                using (new EngineRuntimeAdapter(workflow, runtime, true))
                {
                    var block = (DesignTimeBlock)workflow.CreateDesignTimeBlock(factory.ManufacturedType, 0, 0, tab, target.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    test(block, runtime.FindBlock(block.Id), engine.RuntimeContent.GetInstance(target.ID));
                }
            }
            finally
            {
                factory.Dispose();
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
