using System.Collections.Generic;
using System.Reflection;
using System;
using CommandLine;
using CommandLine.Text;

namespace SympholightCore.AppConfiguration
{
    public class CommandLineOptions
    {
        [Option("CreateScriptingAssembly", HelpText = "Compiles only the script assembly.")]
        public string CreateScriptingAssembly { get; set; }

        [Option('s', "silent", HelpText = "Start application in silent mode.")]
        public bool Silent { get; set; }

        /// <summary>
        /// MaximumElements = 1 limits the free values to one.
        /// </summary>
        [ValueList(typeof(List<string>), MaximumElements = 1)]
        public IList<string> Items { get; set; }

        /// <summary>
        /// The parser fills this in so GetUsage can report what went wrong.
        /// </summary>
        [ParserState]
        public IParserState LastParserState { get; set; }

        [HelpOption('h', "help")]
        public string GetUsage()
        {
            var helpText = new HelpText
            {
                Heading = new HeadingInfo("Sympholight Authoring Tool", string.Format("{0}.{1}.{2}", Assembly.GetExecutingAssembly().GetName().Version.Major, Assembly.GetExecutingAssembly().GetName().Version.Minor, Assembly.GetExecutingAssembly().GetName().Version.Build)),
                Copyright = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright,
                AddDashesToOption = true
            };

            helpText.AddPreOptionsLine(Environment.NewLine + "Usage: " + Assembly.GetExecutingAssembly().GetName().Name + " [options] [project-file]");

            helpText.AddOptions(this);

            if (LastParserState != null && LastParserState.Errors.Count > 0)
            {
                // The 2 is the indent applied to each rendered error line.
                var errorsHelpText = helpText.RenderParsingErrorsText(this, 2);

                if (!string.IsNullOrEmpty(errorsHelpText))
                {
                    helpText.AddPreOptionsLine(Environment.NewLine + "ERROR(S):");
                    helpText.AddPreOptionsLine(errorsHelpText);
                }
            }

            // HelpText converts implicitly to the string the method returns.
            return helpText;
        }
    }
}
