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

            Assert.True(new Parser(new ParserSettings(new StringWriter())).ParseArguments(new[] { "-s", "--CreateScriptingAssembly", "out", "project.show" }, options));

            Assert.True(options.Silent);
            Assert.Equal("out", options.CreateScriptingAssembly);
            Assert.Equal(new[] { "project.show" }, options.Items);
        }

        [Fact]
        public void HelpOrABadOptionPrintsTheUsageAndFailsTheParse()
        {
            var help = new StringWriter();
            var options = new CommandLineOptions();
            Assert.False(new Parser(new ParserSettings(help)).ParseArguments(new[] { "--help" }, options));
            Assert.Contains("[options] [project-file]", help.ToString());
            Assert.Contains("-s, --silent", help.ToString());

            var error = new StringWriter();
            options = new CommandLineOptions();
            Assert.False(new Parser(new ParserSettings(error)).ParseArguments(new[] { "--bogus", "a.show" }, options));
            Assert.Contains("[options] [project-file]", error.ToString());
        }
    }
}
