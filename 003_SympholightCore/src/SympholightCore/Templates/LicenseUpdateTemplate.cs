using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace SympholightCore.Templates
{
    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class LicenseUpdateTemplate : LicenseUpdateTemplateBase
    {
        private readonly string _failureMessage;
        private readonly string _successMessage;
        private bool _isOddRow = true;

        public LicenseUpdateTemplate(string failureMessage = null, string successMessage = null)
        {
            _failureMessage = failureMessage;
            _successMessage = successMessage;
        }

        public virtual string TransformText()
        {
            if (!string.IsNullOrEmpty(FailureMessage))
            {
                Write("");
                Write(ToStringHelper.ToStringWithCulture(FailureMessage));
                Write("");
            }
            Write("");
            if (!string.IsNullOrEmpty(SuccessMessage))
            {
                Write("");
                Write(ToStringHelper.ToStringWithCulture(SuccessMessage));
                Write("");
            }
            Write("");
            Write(ToStringHelper.ToStringWithCulture(NextRowClass()));
            Write("");
            return GenerationEnvironment.ToString();
        }

        public string FailureMessage
        {
            get { return _failureMessage; }
        }

        public string SuccessMessage
        {
            get { return _successMessage; }
        }

        public string NextRowClass()
        {
            string rowClass = _isOddRow ? "" : "";
            _isOddRow = !_isOddRow;
            return rowClass;
        }
    }

    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class LicenseUpdateTemplateBase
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
