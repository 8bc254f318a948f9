/*
 * Supplies the output buffer, indentation, diagnostics and value-to-string conversion that
 * ObjectListTemplate renders with. Every write lands in one lazily created StringBuilder. A flag
 * records whether the last text ended with a newline, so the current indent is written at the
 * start of the next text rather than at the end of the previous one. Indentation works as a stack:
 * PushIndent grows the indent string and records the piece's length, PopIndent trims by the last
 * recorded length, and ClearIndent resets both together.
 */
namespace SympholightCore.Templates
{
	using System;
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
	internal class ObjectListTemplateBase
	{
		
		/// <summary>
		/// Never emptied by this class. Repeated renders append to the same text unless the
		/// GenerationEnvironment setter swaps in a new builder.
		/// </summary>
		private System.Text.StringBuilder generationEnvironmentField;
		
		private System.CodeDom.Compiler.CompilerErrorCollection errorsField;
		
		private System.Collections.Generic.List<int> indentLengthsField;
		
		private string currentIndentField = "";
		
		/// <summary>
		/// Set after any text ending in Environment.NewLine and by WriteLine. Cleared once the owed
		/// indent has been written.
		/// </summary>
		private bool endsWithNewline;
		
		private System.Collections.Generic.IDictionary<string, object> sessionField;
		
		private ToStringInstanceHelper toStringHelperField = new ToStringInstanceHelper();
		
		public ObjectListTemplateBase()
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
			if ((string.IsNullOrEmpty(e) == true))
			{
				return;
			}
			// At the very start of the buffer, or right after a line break, the indent goes in
			// first.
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
			// Indents every line inside the text. When the text ended with a newline, the trailing
			// indent this adds is cut off and written by the next call instead. Example with
			// indent "  " and text "a", newline, "b", newline: the replace gives "a", newline, "
			// b", newline, "  ", and the final two characters are dropped.
			e = e.Replace(System.Environment.NewLine, (System.Environment.NewLine + this.currentIndentField));
			if ((this.endsWithNewline == true))
			{
				this.GenerationEnvironment.Append(e, 0, (e.Length - this.currentIndentField.Length));
				return;
			}
			this.GenerationEnvironment.Append(e);
		}
		
		/// <summary>
		/// The line break is appended straight to the buffer rather than through Write. The flag
		/// makes the following Write start with the indent.
		/// </summary>
		public void WriteLine(string e)
		{
			this.Write(e);
			this.GenerationEnvironment.AppendLine();
			this.endsWithNewline = true;
		}
		
		/// <summary>
		/// Uses the current culture for formatting, whereas ToStringWithCulture defaults to the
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

		/// <summary>
		/// Errors and warnings are only collected in Errors; recording one does not stop rendering.
		/// </summary>
		public void Error(string e)
		{
			System.CodeDom.Compiler.CompilerError x = new System.CodeDom.Compiler.CompilerError();
			x.ErrorText = e;
			this.Errors.Add(x);
		}
		
		public void Warning(string e)
		{
			System.CodeDom.Compiler.CompilerError x = new System.CodeDom.Compiler.CompilerError();
			x.ErrorText = e;
			x.IsWarning = true;
			this.Errors.Add(x);
		}
		
		/// <summary>
		/// A null piece throws. An empty piece is recorded as length zero and later pops as an
		/// empty string.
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
		/// Pops the last recorded length and removes that many characters from the end of the
		/// indent, returning them. An empty stack returns an empty string and changes nothing.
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
					// Null is ignored, keeping the invariant default or the last non-null
					// provider.
					if ((value != null))
					{
						this.formatProviderField = value;
					}
				}
			}
			
			/// <summary>
			/// Throws ArgumentNullException on null. Otherwise it looks up a public
			/// ToString(IFormatProvider) on the runtime type and invokes it with FormatProvider,
			/// falling back to plain ToString. Under the default provider a double 2.5 renders as
			/// "2.5".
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
