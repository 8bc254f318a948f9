using A;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace SympholightCore.Templates
{
    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class ThemeStyleSheetBase
    {
        private StringBuilder generationEnvironment;
        private CompilerErrorCollection errors;
        private List<int> indentLengths;
        private bool endsWithNewline;
        private IDictionary<string, object> session;
        private string currentIndent = "";
        private ToStringInstanceHelper toStringHelper = new ToStringInstanceHelper();

        protected StringBuilder GenerationEnvironment
        {
            get
            {
                if (generationEnvironment == null)
                    generationEnvironment = new StringBuilder();
                return generationEnvironment;
            }
            set { generationEnvironment = value; }
        }

        public CompilerErrorCollection Errors
        {
            get
            {
                if (errors == null)
                    errors = new CompilerErrorCollection();
                return errors;
            }
        }

        private List<int> IndentLengths
        {
            get
            {
                if (indentLengths == null)
                    indentLengths = new List<int>();
                return indentLengths;
            }
        }

        public string CurrentIndent
        {
            get { return currentIndent; }
        }

        public virtual IDictionary<string, object> Session
        {
            get { return session; }
            set { session = value; }
        }

        public ToStringInstanceHelper ToStringHelper
        {
            get { return toStringHelper; }
        }

        public void Write(string textToAppend)
        {
            if (string.IsNullOrEmpty(textToAppend))
                return;

            if (GenerationEnvironment.Length == 0 || endsWithNewline)
            {
                GenerationEnvironment.Append(currentIndent);
                endsWithNewline = false;
            }

            if (textToAppend.EndsWith(Environment.NewLine, StringComparison.CurrentCulture))
                endsWithNewline = true;

            if (currentIndent.Length == 0)
            {
                GenerationEnvironment.Append(textToAppend);
                return;
            }

            string indented = textToAppend.Replace(Environment.NewLine, Environment.NewLine + currentIndent);
            int length = endsWithNewline ? indented.Length - currentIndent.Length : indented.Length;
            GenerationEnvironment.Append(indented, 0, length);
        }

        public void WriteLine(string textToAppend)
        {
            Write(textToAppend);
            GenerationEnvironment.AppendLine();
            endsWithNewline = true;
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
            CompilerError error = new CompilerError();
            error.ErrorText = message;
            Errors.Add(error);
        }

        public void Warning(string message)
        {
            CompilerError warning = new CompilerError();
            warning.ErrorText = message;
            warning.IsWarning = true;
            Errors.Add(warning);
        }

        public void PushIndent(string indent)
        {
            if (indent == null)
                throw new ArgumentNullException(WSW.P(179480));
            currentIndent += indent;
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
                    removed = currentIndent.Substring(currentIndent.Length - lastLength);
                    currentIndent = currentIndent.Remove(currentIndent.Length - lastLength);
                }
            }
            return removed;
        }

        public void ClearIndent()
        {
            IndentLengths.Clear();
            currentIndent = "";
        }

        public class ToStringInstanceHelper
        {
            private IFormatProvider formatProvider = CultureInfo.InvariantCulture;

            public IFormatProvider FormatProvider
            {
                get { return formatProvider; }
                set
                {
                    if (value != null)
                        formatProvider = value;
                }
            }

            public string ToStringWithCulture(object objectToConvert)
            {
                if (objectToConvert == null)
                    throw new ArgumentNullException(WSW.P(351664));

                MethodInfo method = objectToConvert.GetType().GetMethod(WSW.P(351695), new Type[] { typeof(IFormatProvider) });
                if (method == null)
                    return objectToConvert.ToString();
                return (string)method.Invoke(objectToConvert, new object[] { formatProvider });
            }
        }
    }
}
