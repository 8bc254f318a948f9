using System;
using System.Collections.Generic;
using System.Linq;
using SympholightCore.Scripting.Management;
using SympholightCore.Scripting.Model;
using Torverex.Content.Model;
using Xunit;

namespace Sympholight.Tests.ScriptManagement
{
    /// <summary>
    /// The script manager compiles the show's scripts; the compiler's provider name is a hidden
    /// string, so compiling stops there and the manager reports it as aborted.
    /// </summary>
    public class ScriptManagerTests
    {
        [Fact]
        public void CompilingAScriptSavesItAndReportsTheAbortWithoutReplacingTheShowAssembly()
        {
            Torverex.Base.SympholightInitialization.Initialize();
            var model = new ScriptModel();
            var design = new DesignTimeContent("Show");
            var manager = new ScriptManager(model, new RuntimeContent(design), design, null);
            var script = model.AddScript(Guid.NewGuid(), "public class Blink { public static void Run() { } }");
            script.EditedCode = "public class Blink { public static void Run(int times) { } }";
            var errors = new List<bool>();
            var messages = new List<ScriptMessageEventArgs>();
            manager.HasCompileErrors += (s, e) => errors.Add(e.Value);
            manager.CompileMessage += (s, e) => messages.Add(e);

            manager.Compile(script, false);

            Assert.Equal(script.EditedCode, script.Code);
            Assert.Equal(new[] { true }, errors);
            Assert.Equal("Blink", messages.First().ScriptName);
            Assert.All(messages, m => Assert.Equal(ScriptMessageEventArgs.MessageType.InfoMessage, m.Type));
            Assert.Null(model.ShowScriptsAssembly);
        }
    }
}
