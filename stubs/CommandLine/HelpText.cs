// Stand-in for the CommandLine parser library (1.9 form): the usage text of an options class,
// and the text of the errors of its last parse.
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace CommandLine.Text
{
    public class HelpText
    {
        private readonly StringBuilder preOptions = new StringBuilder();
        private readonly StringBuilder options = new StringBuilder();

        public string Heading { get; set; }

        public string Copyright { get; set; }

        /// <summary>Whether the option names are shown with their dashes (-s, --silent).</summary>
        public bool AddDashesToOption { get; set; }

        public static implicit operator string(HelpText helpText)
        {
            return helpText?.ToString();
        }

        public void AddPreOptionsLine(string value)
        {
            this.preOptions.AppendLine(value);
        }

        public void AddOptions(object options)
        {
            var lines = Parser.GetOptions(options).Select(o => o.Attribute).ToList();
            var help = Parser.GetHelpMethod(options);
            if (help != null)
            {
                lines.Add(help.Value.Attribute);
            }

            var names = lines.Select(FormatNames).ToList();
            int width = names.Count == 0 ? 0 : names.Max(n => n.Length) + 4;
            for (int i = 0; i < lines.Count; i++)
            {
                this.options.AppendLine("  " + names[i].PadRight(width) + lines[i].HelpText);
            }
        }

        /// <summary>
        /// One line per error of the options' parser state, indented by the given number of
        /// spaces; empty when there is none.
        /// </summary>
        public string RenderParsingErrorsText(object options, int indent)
        {
            var stateProperty = options.GetType().GetProperties().FirstOrDefault(p => p.GetCustomAttribute<ParserStateAttribute>() != null);
            var state = stateProperty?.GetValue(options) as IParserState;
            if (state == null || state.Errors.Count == 0)
            {
                return string.Empty;
            }

            var text = new StringBuilder();
            foreach (var error in state.Errors)
            {
                text.AppendLine(new string(' ', indent) + error.Option + " " + error.Message + ".");
            }

            return text.ToString().TrimEnd();
        }

        public override string ToString()
        {
            var text = new StringBuilder();
            if (!string.IsNullOrEmpty(Heading))
            {
                text.AppendLine(Heading);
            }

            if (!string.IsNullOrEmpty(Copyright))
            {
                text.AppendLine(Copyright);
            }

            text.Append(this.preOptions);
            text.AppendLine();
            text.Append(this.options);
            return text.ToString();
        }

        private string FormatNames(OptionAttribute attribute)
        {
            string dash = AddDashesToOption ? "-" : string.Empty;
            string longName = dash + dash + attribute.LongName;
            return attribute.ShortName.HasValue ? dash + attribute.ShortName.Value + ", " + longName : longName;
        }
    }

    /// <summary>The heading of a usage text: program name and version.</summary>
    public class HeadingInfo
    {
        private readonly string programName;
        private readonly string version;

        public HeadingInfo(string programName, string version)
        {
            this.programName = programName;
            this.version = version;
        }

        public static implicit operator string(HeadingInfo info)
        {
            return info?.ToString();
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(this.version) ? this.programName : this.programName + " " + this.version;
        }
    }
}
