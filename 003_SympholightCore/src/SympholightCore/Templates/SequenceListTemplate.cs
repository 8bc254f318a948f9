using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace SympholightCore.Templates
{
    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class SequenceListTemplate : SequenceListTemplateBase
    {
        private readonly int _listUpdateId;
        private readonly IReadOnlyList<SequenceEntry> _sequences;

        public SequenceListTemplate(int listUpdateId, IReadOnlyList<SequenceEntry> sequences)
        {
            _listUpdateId = listUpdateId;
            _sequences = sequences;
        }

        public virtual string TransformText()
        {
            Write("");
            Write(ToStringHelper.ToStringWithCulture(ListUpdateId));
            Write("");
            foreach (SequenceEntry sequence in Sequences)
            {
                Write("");
                Write(ToStringHelper.ToStringWithCulture(sequence.ID));
                Write("");
                Write(ToStringHelper.ToStringWithCulture(sequence.Name));
                Write("");
                Write(ToStringHelper.ToStringWithCulture(sequence.State));
                Write("");
                Write(ToStringHelper.ToStringWithCulture(sequence.CurrentCue));
                Write("");
                foreach (CueEntry cue in sequence.AvailableCues)
                {
                    Write("");
                    Write(ToStringHelper.ToStringWithCulture(cue.ID));
                    Write("");
                    Write(ToStringHelper.ToStringWithCulture(cue.Name));
                    Write("");
                    if (!cue.IsLast)
                    {
                        Write("");
                    }
                    Write("");
                }
                Write("");
                Write(ToStringHelper.ToStringWithCulture(sequence.PlayTime));
                Write("");
                Write(ToStringHelper.ToStringWithCulture(sequence.Position));
                Write("");
                Write(ToStringHelper.ToStringWithCulture(sequence.Length));
                Write("");
                Write(ToStringHelper.ToStringWithCulture(sequence.Finishing.ToString().ToLowerInvariant()));
                Write("");
                Write(ToStringHelper.ToStringWithCulture(sequence.Opacity));
                Write("");
                if (!sequence.IsLast)
                {
                    Write("");
                }
                Write("");
            }
            Write("");
            return GenerationEnvironment.ToString();
        }

        public int ListUpdateId
        {
            get { return _listUpdateId; }
        }

        public IReadOnlyList<SequenceEntry> Sequences
        {
            get { return _sequences; }
        }

        internal sealed class SequenceEntry
        {
            private readonly string _id;
            private readonly string _name;
            private readonly string _state;
            private readonly string _currentCue;
            private readonly IReadOnlyList<CueEntry> _availableCues;
            private readonly string _playTime;
            private readonly int _position;
            private readonly int _length;
            private readonly bool _finishing;
            private readonly int _opacity;
            private readonly bool _isLast;

            public SequenceEntry(string id, string name, string state, string currentCue, IReadOnlyList<CueEntry> availableCues, string playTime, int position, int length, bool finishing, int opacity, bool isLast)
            {
                _id = id;
                _name = name?.Replace("NAME_SEARCH_PLACEHOLDER", "NAME_REPLACEMENT_PLACEHOLDER") ?? string.Empty;
                _state = state;
                _currentCue = currentCue;
                _availableCues = availableCues;
                _playTime = playTime;
                _position = position;
                _length = length;
                _finishing = finishing;
                _opacity = opacity;
                _isLast = isLast;
            }

            public string ID
            {
                get { return _id; }
            }

            public string Name
            {
                get { return _name; }
            }

            public string State
            {
                get { return _state; }
            }

            public string CurrentCue
            {
                get { return _currentCue; }
            }

            public IReadOnlyList<CueEntry> AvailableCues
            {
                get { return _availableCues; }
            }

            public string PlayTime
            {
                get { return _playTime; }
            }

            public int Position
            {
                get { return _position; }
            }

            public int Length
            {
                get { return _length; }
            }

            public bool Finishing
            {
                get { return _finishing; }
            }

            public int Opacity
            {
                get { return _opacity; }
            }

            public bool IsLast
            {
                get { return _isLast; }
            }
        }

        internal sealed class CueEntry
        {
            private readonly string _id;
            private readonly bool _isLast;
            private readonly string _name;

            public CueEntry(string id, string name, bool isLast)
            {
                _id = id;
                _isLast = isLast;
                _name = name?.Replace("NAME_SEARCH_PLACEHOLDER", "NAME_REPLACEMENT_PLACEHOLDER") ?? string.Empty;
            }

            public string ID
            {
                get { return _id; }
            }

            public bool IsLast
            {
                get { return _isLast; }
            }

            public string Name
            {
                get { return _name; }
            }
        }
    }

    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class SequenceListTemplateBase
    {
        private StringBuilder _generationEnvironment;
        private CompilerErrorCollection _errors;
        private List<int> _indentLengths;
        private bool _endsWithNewline;
        private IDictionary<string, object> _session;
        private string _currentIndent = "";
        private readonly ToStringInstanceHelper _toStringHelper = new ToStringInstanceHelper();

        protected StringBuilder GenerationEnvironment
        {
            get { return _generationEnvironment ?? (_generationEnvironment = new StringBuilder()); }
            set { _generationEnvironment = value; }
        }

        public CompilerErrorCollection Errors
        {
            get { return _errors ?? (_errors = new CompilerErrorCollection()); }
        }

        private List<int> IndentLengths
        {
            get { return _indentLengths ?? (_indentLengths = new List<int>()); }
        }

        public string CurrentIndent
        {
            get { return _currentIndent; }
        }

        public virtual IDictionary<string, object> Session
        {
            get { return _session; }
            set { _session = value; }
        }

        public ToStringInstanceHelper ToStringHelper
        {
            get { return _toStringHelper; }
        }

        public void Write(string textToAppend)
        {
            if (string.IsNullOrEmpty(textToAppend))
            {
                return;
            }
            if (GenerationEnvironment.Length == 0 || _endsWithNewline)
            {
                GenerationEnvironment.Append(_currentIndent);
                _endsWithNewline = false;
            }
            if (textToAppend.EndsWith(Environment.NewLine, StringComparison.CurrentCulture))
            {
                _endsWithNewline = true;
            }
            if (_currentIndent.Length == 0)
            {
                GenerationEnvironment.Append(textToAppend);
                return;
            }
            string indented = textToAppend.Replace(Environment.NewLine, Environment.NewLine + _currentIndent);
            if (_endsWithNewline)
            {
                GenerationEnvironment.Append(indented, 0, indented.Length - _currentIndent.Length);
            }
            else
            {
                GenerationEnvironment.Append(indented);
            }
        }

        public void WriteLine(string textToAppend)
        {
            Write(textToAppend);
            GenerationEnvironment.AppendLine();
            _endsWithNewline = true;
        }

        public void Write(string format, params object[] args)
        {
            Write(string.Format(CultureInfo.CurrentCulture, format, args));
        }

        public void WriteLine(string format, params object[] args)
        {
            WriteLine(string.Format(CultureInfo.CurrentCulture, format, args));
        }

        public void Error(string message)
        {
            Errors.Add(new CompilerError { ErrorText = message });
        }

        public void Warning(string message)
        {
            Errors.Add(new CompilerError { ErrorText = message, IsWarning = true });
        }

        public void PushIndent(string indent)
        {
            if (indent == null)
            {
                throw new ArgumentNullException(nameof(indent));
            }
            _currentIndent += indent;
            IndentLengths.Add(indent.Length);
        }

        public string PopIndent()
        {
            string removed = "";
            if (IndentLengths.Count > 0)
            {
                int lastLength = IndentLengths[IndentLengths.Count - 1];
                IndentLengths.RemoveAt(IndentLengths.Count - 1);
                if (lastLength > 0)
                {
                    removed = _currentIndent.Substring(_currentIndent.Length - lastLength);
                    _currentIndent = _currentIndent.Remove(_currentIndent.Length - lastLength);
                }
            }
            return removed;
        }

        public void ClearIndent()
        {
            IndentLengths.Clear();
            _currentIndent = "";
        }

        public class ToStringInstanceHelper
        {
            private IFormatProvider _formatProvider = CultureInfo.InvariantCulture;

            public IFormatProvider FormatProvider
            {
                get { return _formatProvider; }
                set
                {
                    if (value != null)
                    {
                        _formatProvider = value;
                    }
                }
            }

            public string ToStringWithCulture(object objectToConvert)
            {
                if (objectToConvert == null)
                {
                    throw new ArgumentNullException(nameof(objectToConvert));
                }
                MethodInfo toStringMethod = objectToConvert.GetType().GetMethod(nameof(object.ToString), new[] { typeof(IFormatProvider) });
                if (toStringMethod == null)
                {
                    return objectToConvert.ToString();
                }
                return (string)toStringMethod.Invoke(objectToConvert, new object[] { _formatProvider });
            }
        }
    }
}
