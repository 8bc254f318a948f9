using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SympholightCore.Model;
using SympholightCore.Scripting.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base;
using Torverex.Scripting.Compatibility;
using Xunit;

namespace Sympholight.Tests.ScriptManagement
{
    /// <summary>
    /// The script block of a workflow: the designer offers the classes of the show's script
    /// assembly, and on its trigger the block calls the chosen public static method with its
    /// inputs. The assembly is compiled here (the script manager's own compile stops on a hidden
    /// string).
    /// </summary>
    [Collection(Workflow.WorkflowEngineCollection.Name)]
    public class ScriptBlockTests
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

        /// <summary>
        /// Compiles the script, hands it to a workflow as the show's script assembly, and runs the
        /// test with a script block of the class on a new tab.
        /// </summary>
        private static void WithScriptBlock(string code, string className, Action<Type, DesignTimeWorkflowModel, RuntimeWorkflowModel, DesignTimeBlock> test)
        {
            var parameters = new CompilerParameters { GenerateInMemory = true };
            parameters.ReferencedAssemblies.Add(typeof(HdrIntensity).Assembly.Location);
            var compiled = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters, code);
            Assert.False(compiled.Errors.HasErrors);
            var scriptId = Guid.NewGuid();
            var scripts = new ScriptModel();

            SympholightInitialization.Initialize();
            IoC.BootstrapApplication();
            var scheduler = new WorkflowScheduler();
            scheduler.Initialize();
            var model = new RuntimeWorkflowModel(scheduler, null);
            var design = new DesignTimeWorkflowModel();
            try
            {
                using (var designer = new A.ScriptDesignTimeBlockFactory(design, scripts))
                {
                    design.RegisterBlockFactory(designer);
                    model.RegisterBlockFactory(new ScriptBlockFactory(design, scripts));
                    scripts.SetModelContent(new Dictionary<string, Guid> { { className, scriptId } }, compiled.CompiledAssembly, new Dictionary<Guid, string> { { scriptId, code } });
                    using (new EngineRuntimeAdapter(design, model))
                    {
                        var tab = design.CreateTab("Main").TabIdentifier;
                        var block = (DesignTimeBlock)design.CreateDesignTimeBlock(ScriptDescriptors.Block, 0, 0, tab, className, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                        test(compiled.CompiledAssembly.GetType(className), design, model, block);
                    }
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

        [Fact]
        public void TheDesignerOffersTheScriptClassesAndATriggeredBlockCallsTheChosenMethodWithItsInput()
        {
            const string code = "public class Calc { public static long Last; public static Torverex.Scripting.Compatibility.HdrIntensity Intensity; " +
                "public static void Store(long value, Torverex.Scripting.Compatibility.HdrIntensity intensity) { Intensity = intensity; Last = value; } }";
            WithScriptBlock(code, "Calc", (calc, design, model, block) =>
            {
                Assert.Contains(design.AvailableTargetInstances[ScriptDescriptors.Block], t => t.Id == "Calc");
                Assert.Equal("Store", block.GetPropertyValue(ScriptDescriptors.MethodName));
                block.SetPropertyValue(ScriptDescriptors.Timeout, 5000L);
                // The method's parameter is an input of the block, here given as a fixed value.
                var input = block.InterchangeableInputs.Single(i => i.Identifier == "value");
                input.CurrentContentType = InterchangeableInputType.Property;
                ((IDesignTimeBlockProperty<long>)input.CurrentContent).Value = 42L;
                var intensity = block.InterchangeableInputs.Single(i => i.Identifier == "intensity");
                intensity.CurrentContentType = InterchangeableInputType.Property;
                ((IDesignTimeBlockProperty<HdrIntensity>)intensity.CurrentContent).Value = new HdrIntensity(0.5f, 0.25f);
                var runtime = model.FindBlock(block.Id);

                ((RuntimeEventInPort)runtime.FindPort(A.TriggerPortDescriptors.ExecuteReplacement.Identifier)).ReceiveEvent(null);

                var last = calc.GetField("Last");
                Assert.True(WaitFor(() => (long)last.GetValue(null) == 42L), "the script method was not called with the block's input");
                Assert.Equal(new HdrIntensity(0.5f, 0.25f), calc.GetField("Intensity").GetValue(null));
            });
        }

        /// <summary>
        /// A script that runs past the block's timeout is stopped, each time it is triggered, not
        /// only every other time.
        /// </summary>
        [Fact]
        public void AScriptPastItsTimeoutIsStoppedEveryTime()
        {
            const string code = "public class Slow { public static int Finished; " +
                "public static void Wait(long value) { System.Threading.Thread.Sleep((int)value); Finished++; } }";
            WithScriptBlock(code, "Slow", (slow, design, model, block) =>
            {
                block.SetPropertyValue(ScriptDescriptors.Timeout, 200L);
                var input = block.InterchangeableInputs.Single(i => i.Identifier == "value");
                input.CurrentContentType = InterchangeableInputType.Property;
                ((IDesignTimeBlockProperty<long>)input.CurrentContent).Value = 1500L;
                var trigger = (RuntimeEventInPort)model.FindBlock(block.Id).FindPort(A.TriggerPortDescriptors.ExecuteReplacement.Identifier);

                trigger.ReceiveEvent(null);
                Thread.Sleep(700);
                trigger.ReceiveEvent(null);
                Thread.Sleep(2500);

                Assert.Equal(0, slow.GetField("Finished").GetValue(null));
            });
        }
    }
}
