using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using SympholightCore.Model;
using SympholightCore.Scripting.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base;
using Xunit;

namespace Sympholight.Tests.ScriptManagement
{
    /// <summary>
    /// The script block of a workflow: on its trigger it calls the public static method of the
    /// show's script assembly named by its properties and writes the result to its "Return" port.
    /// The assembly is compiled here (the script manager's own compile stops on a hidden string).
    /// </summary>
    [Collection(Workflow.WorkflowEngineCollection.Name)]
    public class ScriptBlockTests
    {
        /// <summary>The designer's script block, as the runtime factory looks it up.</summary>
        private sealed class DesignBlock : DesignTimeBlock
        {
            public DesignBlock(IDesignTimeWorkflowModel owner, IBlockType type, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
                : base(owner, type, targetId, x, y, tab, id, mode, instance)
            {
            }
        }

        private sealed class DesignFactory : DesignTimeBlockFactory
        {
            public DesignFactory() : base(ScriptDescriptors.Block, null)
            {
            }

            public override bool CreatesInstanceBasedBlocks => false;

            internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
            {
                return new DesignBlock(owner, ManufacturedType, targetId, x, y, tab, id, mode, instance);
            }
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
        public void TriggeredScriptBlockCallsTheScriptMethodAndWritesItsReturnValue()
        {
            const string code = "public class Calc { public static long Answer() { return 42; } }";
            var compiled = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters { GenerateInMemory = true }, code);
            Assert.False(compiled.Errors.HasErrors);
            var scriptId = Guid.NewGuid();
            var scripts = new ScriptModel();
            scripts.SetModelContent(new Dictionary<string, Guid> { { "Calc", scriptId } }, compiled.CompiledAssembly, new Dictionary<Guid, string> { { scriptId, code } });

            SympholightInitialization.Initialize();
            IoC.BootstrapApplication();
            var scheduler = new WorkflowScheduler();
            scheduler.Initialize();
            var model = new RuntimeWorkflowModel(scheduler, null);
            var design = new DesignTimeWorkflowModel();
            try
            {
                design.RegisterBlockFactory(new DesignFactory());
                model.RegisterBlockFactory(new ScriptBlockFactory(design, scripts));
                using (new EngineRuntimeAdapter(design, model))
                {
                    var tab = design.CreateTab("Main").TabIdentifier;
                    var block = (DesignTimeBlock)design.CreateDesignTimeBlock(ScriptDescriptors.Block, 0, 0, tab, scriptId.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    var runtime = (ScriptBlock)model.FindBlock(block.Id);
                    runtime.AddPortInternal(new Int64PortDescriptor("Return", "Return", PortDirection.Out), "Return", null);
                    block.SetPropertyValue(ScriptDescriptors.Timeout, 5000L);
                    block.SetPropertyValue(ScriptDescriptors.ClassName, "Calc");
                    block.SetPropertyValue(ScriptDescriptors.MethodName, "Answer");
                    var result = (RuntimeDataPort<long>)runtime.FindPort("Return");

                    ((RuntimeEventInPort)runtime.FindPort(EventPortDescriptors.Trigger.Identifier)).ReceiveEvent(null);

                    Assert.True(WaitFor(() => result.CurrentValue == 42L), "the script method's return value did not arrive");
                }
            }
            finally
            {
                model.Clear();
                model.Dispose();
                scheduler.Deinitialize();
                IoC.Dispose();
            }
        }
    }
}
