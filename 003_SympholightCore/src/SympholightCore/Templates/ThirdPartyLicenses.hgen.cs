/*
 * Provides the output machinery for ThirdPartyLicensesTemplate. Write, WriteLine and their
 * formatting overloads all append to one StringBuilder created on first access. An indent built by
 * PushIndent is inserted at the start of each new output line: the newline flag tells the next
 * Write whether the indent is owed, and line breaks inside written text get it directly. Errors
 * and warnings are gathered in a collection rather than thrown. The nested helper converts values
 * to strings with a provider that defaults to the invariant culture.
 */
namespace SympholightCore.Templates
{
	using System;
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
	internal class ThirdPartyLicensesTemplateBase
	{
		
		/// <summary>
		/// Created on first use and not reset here. A second render on the same instance appends to
		/// the first unless the setter supplies a new builder.
		/// </summary>
		private System.Text.StringBuilder generationEnvironmentField;
		
		private System.CodeDom.Compiler.CompilerErrorCollection errorsField;
		
		private System.Collections.Generic.List<int> indentLengthsField;
		
		private string currentIndentField = "";

		/// <summary>
		/// Marks that the last text ended in a line break, so the indent must precede the next
		/// text. Write clears it after emitting the indent.
		/// </summary>
		private bool endsWithNewline;

		private System.Collections.Generic.IDictionary<string, object> sessionField;
		
		private ToStringInstanceHelper toStringHelperField = new ToStringInstanceHelper();
		
		public ThirdPartyLicensesTemplateBase()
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
			// Returning early for null or empty text keeps the flag and the owed indent exactly as
			// they were.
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
			// Puts the indent after each inner line break. When the text ended with a break, that
			// last indent is trimmed, because the next Write will add it. Example with indent "--"
			// and text "p", newline: the replace gives "p", newline, "--", and the two dashes are
			// removed.
			e = e.Replace(System.Environment.NewLine, (System.Environment.NewLine + this.currentIndentField));
			if ((this.endsWithNewline == true))
			{
				this.GenerationEnvironment.Append(e, 0, (e.Length - this.currentIndentField.Length));
				return;
			}
			this.GenerationEnvironment.Append(e);
		}
		
		/// <summary>
		/// Appends Environment.NewLine without indent handling, then sets the flag so the next
		/// Write starts with the indent.
		/// </summary>
		public void WriteLine(string e)
		{
			this.Write(e);
			this.GenerationEnvironment.AppendLine();
			this.endsWithNewline = true;
		}
		
		/// <summary>
		/// String formatting here uses the current culture, while ToStringWithCulture defaults to
		/// the invariant culture.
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
		/// Adds an error entry to Errors; rendering carries on regardless.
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
		/// Null throws ArgumentNullException. Each piece's length is stored so the matching
		/// PopIndent removes that piece and nothing more.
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
		/// Removes the most recent piece from the end of the indent and returns it. Example: indent
		/// "\t" plus "  " pops back to "\t" and returns "  ". An empty stack returns an empty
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
			/// Invariant by default so values format the same on every machine. The setter ignores
			/// null, so this never becomes null.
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
			/// Null throws ArgumentNullException. The runtime type's public
			/// ToString(IFormatProvider), if reflection finds one, is invoked with the provider;
			/// otherwise plain ToString is used. For example, 0.5 renders as "0.5" regardless of
			/// the current culture.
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
