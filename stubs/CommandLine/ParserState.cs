// Stand-in for the CommandLine parser library (1.9 form): the errors of a parse.
using System.Collections.Generic;

namespace CommandLine
{
    public interface IParserState
    {
        IList<ParsingError> Errors { get; }
    }

    public sealed class ParserState : IParserState
    {
        public IList<ParsingError> Errors { get; } = new List<ParsingError>();
    }

    public sealed class ParsingError
    {
        public ParsingError(string option, string message)
        {
            Option = option;
            Message = message;
        }

        /// <summary>The option as given on the command line (or the value for value errors).</summary>
        public string Option { get; }

        public string Message { get; }
    }
}
