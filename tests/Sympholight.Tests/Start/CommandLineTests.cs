using System.IO;
using CommandLine;
using SympholightCore.AppConfiguration;
using Xunit;

namespace Sympholight.Tests.Start
{
    public class CommandLineTests
    {
        [Fact]
        public void ReadsTheOptionsAndTheProjectFile()
        {
            var options = new CommandLineOptions();

            Assert.True(new Parser(new StringWriter()).ParseArguments(new[] { "-s", "--CreateScriptingAssembly", "out", "project.show" }, options));

            Assert.True(options.Silent);
            Assert.Equal("out", options.CreateScriptingAssembly);
            Assert.Equal(new[] { "project.show" }, options.Items);
        }

        [Fact]
        public void HelpPrintsTheUsageAndABadOptionTheError()
        {
            var help = new StringWriter();
            var options = new CommandLineOptions();
            Assert.False(new Parser(help).ParseArguments(new[] { "--help" }, options));
            Assert.Contains("[options] [project-file]", help.ToString());
            Assert.Contains("-s, --silent", help.ToString());
            Assert.DoesNotContain("ERROR(S):", help.ToString());

            var error = new StringWriter();
            options = new CommandLineOptions();
            Assert.False(new Parser(error).ParseArguments(new[] { "--bogus", "a.show", "b.show" }, options));
            // two errors: the unknown option, and a second project file
            Assert.Equal(2, options.LastParserState.Errors.Count);
            Assert.Contains("ERROR(S):", error.ToString());
            Assert.Contains("--bogus", error.ToString());
        }
    }
}
