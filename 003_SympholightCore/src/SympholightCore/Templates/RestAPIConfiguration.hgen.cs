/*
 * Holds the writing support that RestApiConfigurationTemplate renders through. Text goes through
 * Write or WriteLine into a single StringBuilder created on first use. Before writing, Write emits
 * the current indent whenever the buffer is empty or the previous text ended with a newline, and
 * it indents line breaks inside the text. The indent is built from a stack of pushed pieces whose
 * lengths let PopIndent undo exactly one push. Values are converted to text by
 * ToStringInstanceHelper with a format provider that defaults to the invariant culture.
 */
namespace SympholightCore.Templates
{
	using System;
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
	internal class RestApiConfigurationTemplateBase
	{
		
		/// <summary>
		/// Lazily created and never cleared here. Everything written by one instance accumulates in
		/// it.
		/// </summary>
		private System.Text.StringBuilder generationEnvironmentField;
		
		private System.CodeDom.Compiler.CompilerErrorCollection errorsField;

		private System.Collections.Generic.List<int> indentLengthsField;
		
		private string currentIndentField = "";
		
		/// <summary>
		/// Records that the indent is owed before the next written text. WriteLine and any text
		/// ending in Environment.NewLine set it.
		/// </summary>
		private bool endsWithNewline;
		
		private System.Collections.Generic.IDictionary<string, object> sessionField;
		
		private ToStringInstanceHelper toStringHelperField = new ToStringInstanceHelper();
		
		public RestApiConfigurationTemplateBase()
		{
		}
		
		protected System.Text.StringBuilder GenerationEnvironment
		{
			get
			{
				if ((this.generationEnvironmentField == null))
				{
					this.generationEnvironmentField = new System.Text.StringBuilder();
				}
				return this.generationEnvironmentField;
			}
			set
			{
				this.generationEnvironmentField = value;
			}
		}
		
		public System.CodeDom.Compiler.CompilerErrorCollection Errors
		{
			get
			{
				if ((this.errorsField == null))
				{
					this.errorsField = new System.CodeDom.Compiler.CompilerErrorCollection();
				}
				return this.errorsField;
			}
		}

		private System.Collections.Generic.List<int> IndentLengths
		{
			get
			{
				if ((this.indentLengthsField == null))
				{
					this.indentLengthsField = new System.Collections.Generic.List<int>();
				}
				return this.indentLengthsField;
			}
		}
		
		public string CurrentIndent
		{
			get
			{
				return this.currentIndentField;
			}
		}
		
		public virtual System.Collections.Generic.IDictionary<string, object> Session
		{
			get
			{
				return this.sessionField;
			}
			set
			{
				this.sessionField = value;
			}
		}
		
		public void Write(string e)
		{
			// Empty or null text is skipped entirely, leaving the owed indent and the flag
			// untouched.
			if ((string.IsNullOrEmpty(e) == true))
			{
				return;
			}
			if ((((this.GenerationEnvironment.Length == 0) || this.endsWithNewline))) {
				this.GenerationEnvironment.Append(this.currentIndentField);
				this.endsWithNewline = false;
			}
			if ((e.EndsWith(System.Environment.NewLine, System.StringComparison.CurrentCulture) == true))
			{
				this.endsWithNewline = true;
			}
			if ((this.currentIndentField.Length == 0))
			{
				this.GenerationEnvironment.Append(e);
				return;
			}
			// Inserts the indent after every inner line break. If the text itself ended with one,
			// the indent appended after it is trimmed and deferred to the next Write. Example with
			// indent of one tab and text "x" plus newline: the replace gives "x", newline, tab,
			// and the tab is cut.
			e = e.Replace(System.Environment.NewLine, (System.Environment.NewLine + this.currentIndentField));
			if ((this.endsWithNewline == true))
			{
				this.GenerationEnvironment.Append(e, 0, (e.Length - this.currentIndentField.Length));
				return;
			}
			this.GenerationEnvironment.Append(e);
		}
		
		/// <summary>
		/// The break bypasses Write's indent handling, and the flag makes the next Write begin with
		/// the indent.
		/// </summary>
		public void WriteLine(string e)
		{
			this.Write(e);
			this.GenerationEnvironment.AppendLine();
			this.endsWithNewline = true;
		}
		
		/// <summary>
		/// Formats with the current culture, unlike ToStringWithCulture, which defaults to the
		/// invariant culture.
		/// </summary>
		public void Write(string e, params object[] x)
		{
			this.Write(string.Format(System.Globalization.CultureInfo.CurrentCulture, e, x));
		}
		
		public void WriteLine(string e, params object[] x)
		{
			this.WriteLine(string.Format(System.Globalization.CultureInfo.CurrentCulture, e, x));
		}
		
		public void Error(string e)
		{
			System.CodeDom.Compiler.CompilerError x = new System.CodeDom.Compiler.CompilerError();
			x.ErrorText = e;
			this.Errors.Add(x);
		}
		
		/// <summary>
		/// Same as Error but flagged as a warning; neither one affects the rendered text.
		/// </summary>
		public void Warning(string e)
		{
			System.CodeDom.Compiler.CompilerError x = new System.CodeDom.Compiler.CompilerError();
			x.ErrorText = e;
			x.IsWarning = true;
			this.Errors.Add(x);
		}
		
		/// <summary>
		/// Appends the piece and records its length so PopIndent can remove exactly that much. Null
		/// throws, and an empty piece records zero.
		/// </summary>
		public void PushIndent(string e)
		{
			if ((e == null))
			{
				throw new System.ArgumentNullException("value");
			}
			this.currentIndentField = (this.currentIndentField + e);
			this.IndentLengths.Add(e.Length);
		}
		
		/// <summary>
		/// Undoes the latest push only. Example: pushes of "ab" and "c" give indent "abc" and
		/// lengths [2, 1]; a pop returns "c" and leaves "ab". An empty stack returns an empty
		/// string.
		/// </summary>
		public string PopIndent()
		{
			string str = "";
			if ((this.IndentLengths.Count > 0))
			{
				int i = this.IndentLengths[(this.IndentLengths.Count - 1)];
				this.IndentLengths.RemoveAt((this.IndentLengths.Count - 1));
				if ((i > 0))
				{
					str = this.currentIndentField.Substring((this.currentIndentField.Length - i));
					this.currentIndentField = this.currentIndentField.Remove((this.currentIndentField.Length - i));
				}
			}
			return str;
		}
		
		public void ClearIndent()
		{
			this.IndentLengths.Clear();
			this.currentIndentField = "";
		}

		public ToStringInstanceHelper ToStringHelper
		{
			get
			{
				return this.toStringHelperField;
			}
		}
		
		public class ToStringInstanceHelper
		{
			
			/// <summary>
			/// The invariant default keeps numbers culture-independent. Setting null is ignored, so
			/// the provider stays non-null.
			/// </summary>
			private System.IFormatProvider formatProviderField = System.Globalization.CultureInfo.InvariantCulture;
			
			public ToStringInstanceHelper()
			{
			}
			
			public System.IFormatProvider FormatProvider
			{
				get
				{
					return this.formatProviderField;
				}
				set
				{
					if ((value != null))
					{
						this.formatProviderField = value;
					}
				}
			}
			
			/// <summary>
			/// Null throws ArgumentNullException. A public ToString(IFormatProvider) found by
			/// reflection on the runtime type is invoked with the provider; types without one fall
			/// back to plain ToString.
			/// </summary>
			public string ToStringWithCulture(object e)
			{
				if ((e == null))
				{
					throw new System.ArgumentNullException("instance");
				}
				System.Type t = e.GetType();
				System.Reflection.MethodInfo m = t.GetMethod("ToString", new Type[] {
							typeof(System.IFormatProvider)});
				if ((m == null))
				{
					return e.ToString();
				}
				return ((string)(m.Invoke(e, new object[] {
							this.formatProviderField})));
			}

		}
	}
}
