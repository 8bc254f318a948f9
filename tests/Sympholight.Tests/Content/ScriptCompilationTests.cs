using System.IO;
using SympholightCore.A_.B_;
using SympholightCore.Scripting.Management;
using Torverex.Content.Model;
using Xunit;

namespace Sympholight.Tests.Content
{
    /// <summary>
    /// The compiler provider and assembly names are hidden strings whose table is not in the
    /// tree, so compiling user scripts and generating the scripting assembly stop there.
    /// </summary>
    public class ScriptCompilationTests
    {
        public ScriptCompilationTests()
        {
            // As the program does at its start: loggers named by hidden strings share one repository.
            Torverex.Base.SympholightInitialization.Initialize();
        }

        [Fact]
        public void CompilingStopsAtTheHiddenProviderNameAndReportsNoResult()
        {
            string tempDirectory;
            var results = ScriptCompiler.Compile(null, new[] { "public class UserScript { }" }, Path.Combine(Path.GetTempPath(), "script.dll"), out tempDirectory);

            Assert.Null(results);
            Assert.Equal(Path.GetTempPath(), tempDirectory);

            var generator = new ScriptingAssemblyManager(new RuntimeContent(new DesignTimeContent("Show")));
            Assert.False(generator.RenameAssemblyInZip(Path.Combine(Path.GetTempPath(), "Scripting.generated.dll"), Path.Combine(Path.GetTempPath(), "Scripting.generated.xml")));
        }
    }
}
