/*
 * Provides the text-building support HttpApiTemplate renders through. It keeps a lazily created
 * StringBuilder that Write and WriteLine append to, an indent stack applied at the start of output
 * lines, a collection of errors and warnings, and a helper that turns values into strings with a
 * fixed format provider. Write remembers whether the last text ended in a newline, so the indent
 * is inserted once at the start of the next text rather than after the break. PushIndent,
 * PopIndent and ClearIndent keep the indent string and the stack of pushed lengths in step.
 */
namespace SympholightCore.Templates
{
	using System;
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
	internal class HttpApiTemplateBase
	{
		
		/// <summary>
		/// Created on first access through GenerationEnvironment and never cleared here. All writes
		/// accumulate until the setter replaces the builder.
		/// </summary>
		private System.Text.StringBuilder generationEnvironmentField;
		
		private System.CodeDom.Compiler.CompilerErrorCollection errorsField;
		
		private System.Collections.Generic.List<int> indentLengthsField;
		
		private string currentIndentField = "";
		
		/// <summary>
		/// True when the last appended text ended with Environment.NewLine, meaning the current
		/// indent is still owed before the next text.
		/// </summary>
		private bool endsWithNewline;
		
		private System.Collections.Generic.IDictionary<string, object> sessionField;
		
		private HttpApiTemplateBase.ToStringInstanceHelper toStringHelperField = new HttpApiTemplateBase.ToStringInstanceHelper();
		
		public HttpApiTemplateBase()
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
			// Null or empty text returns at once, so it neither emits the owed indent nor changes
			// the newline flag.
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
			// Indents each line break inside the text. If the text ended in a newline, the indent
			// added after that final break is cut off and left to the next Write. Example with
			// indent "  " and text "a", newline, "b", newline: the replace yields "a", newline, "
			// b", newline, "  ", and the last two characters are dropped.
			e = e.Replace(System.Environment.NewLine, (System.Environment.NewLine + this.currentIndentField));
			if ((this.endsWithNewline == true))
			{
				this.GenerationEnvironment.Append(e, 0, (e.Length - this.currentIndentField.Length));
				return;
			}
			this.GenerationEnvironment.Append(e);
		}
		
		/// <summary>
		/// AppendLine adds Environment.NewLine straight to the buffer, bypassing the indent logic.
		/// Setting the flag makes the next Write start with the indent.
		/// </summary>
		public void WriteLine(string e)
		{
			this.Write(e);
			this.GenerationEnvironment.AppendLine();
			this.endsWithNewline = true;
		}
		
		/// <summary>
		/// Formats with the current culture, unlike ToStringWithCulture, whose default is the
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
		/// Only records the message in Errors; rendering continues. Warning does the same with
		/// IsWarning set.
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
		/// A null piece throws ArgumentNullException. An empty piece is recorded as length zero, so
		/// a later pop returns an empty string.
		/// </summary>
		public void PushIndent(string e)
		{
			if ((e == null))
			{
				throw new System.ArgumentNullException(@"value");
			}
			this.currentIndentField = (this.currentIndentField + e);
			this.IndentLengths.Add(e.Length);
		}
		
		/// <summary>
		/// Removes the last recorded length from the end of the indent and returns the removed
		/// text. An empty stack returns an empty string. Example: pushing a tab and then two spaces
		/// gives lengths [1, 2]; one pop returns the two spaces and leaves the tab.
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
		
		public HttpApiTemplateBase.ToStringInstanceHelper ToStringHelper
		{
			get
			{
				return this.toStringHelperField;
			}
		}

		public class ToStringInstanceHelper
		{
			
			/// <summary>
			/// Numbers and other IFormattable values therefore render the same whatever the
			/// machine's culture. The setter ignores null, so the provider is never null.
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
			/// A null value throws ArgumentNullException. Otherwise the runtime type is searched
			/// for a public ToString(IFormatProvider), which is invoked with the provider; if none
			/// exists, plain ToString is used. So 1.5 renders as "1.5" even where the current
			/// culture writes a decimal comma.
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
