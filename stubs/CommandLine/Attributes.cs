// Stand-in for the CommandLine parser library (1.9 form): the attributes that mark up an
// options class.
using System;

namespace CommandLine
{
    /// <summary>A named option: a switch (bool property) or an option taking one value.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class OptionAttribute : Attribute
    {
        public OptionAttribute(string longName)
        {
            LongName = longName;
        }

        public OptionAttribute(char shortName, string longName)
        {
            ShortName = shortName;
            LongName = longName;
        }

        public char? ShortName { get; }

        public string LongName { get; }

        public string HelpText { get; set; }
    }

    /// <summary>The method that returns the usage text; called on -h/--help or a parse error.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class HelpOptionAttribute : OptionAttribute
    {
        public HelpOptionAttribute(char shortName, string longName)
            : base(shortName, longName)
        {
            HelpText = "Display this help screen.";
        }
    }

    /// <summary>The list property that takes the arguments that are not options.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ValueListAttribute : Attribute
    {
        public ValueListAttribute(Type concreteType)
        {
            ConcreteType = concreteType;
        }

        public Type ConcreteType { get; }

        /// <summary>How many values are accepted at most; -1 for any number.</summary>
        public int MaximumElements { get; set; } = -1;
    }

    /// <summary>The IParserState property that gets the errors of a failed parse.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ParserStateAttribute : Attribute
    {
    }
}
