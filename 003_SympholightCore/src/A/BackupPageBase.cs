namespace A {
	using System;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Reflection;
	using System.Text;

	[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
	internal class BackupPageBase {
		private StringBuilder generationEnvironment;
		private CompilerErrorCollection errors;
		private List<int> indentLengths;
		private string currentIndent = "";
		private bool endsWithNewline;
		private System.Collections.Generic.IDictionary<string, object> session;
		private BackupPageBase.ToStringInstanceHelper toStringHelper = new BackupPageBase.ToStringInstanceHelper();

		public BackupPageBase() {
		}

		protected System.Text.StringBuilder GenerationEnvironment {
			get {
				if (this.generationEnvironment == null) {
					this.generationEnvironment = new System.Text.StringBuilder();
				}

				return this.generationEnvironment;
			}
			set {
				this.generationEnvironment = value;
			}
		}

		public System.CodeDom.Compiler.CompilerErrorCollection Errors {
			get {
				if (this.errors == null) {
					this.errors = new System.CodeDom.Compiler.CompilerErrorCollection();
				}

				return this.errors;
			}
		}

		private System.Collections.Generic.List<int> IndentLengths {
			get {
				if (this.indentLengths == null) {
					this.indentLengths = new System.Collections.Generic.List<int>();
				}

				return this.indentLengths;
			}
		}

		public string CurrentIndent {
			get {
				return this.currentIndent;
			}
		}

		public virtual System.Collections.Generic.IDictionary<string, object> Session {
			get {
				return this.session;
			}
			set {
				this.session = value;
			}
		}

		public void Write(string text) {
			if (string.IsNullOrEmpty(text)) {
				return;
			}

			if (this.GenerationEnvironment.Length == 0 || this.endsWithNewline) {
				this.GenerationEnvironment.Append(this.currentIndent);
				this.endsWithNewline = false;
			}

			if (text.EndsWith(System.Environment.NewLine, System.StringComparison.CurrentCulture)) {
				this.endsWithNewline = true;
			}

			if (this.currentIndent.Length == 0) {
				this.GenerationEnvironment.Append(text);
				return;
			}

			text = text.Replace(System.Environment.NewLine, (System.Environment.NewLine + this.currentIndent));

			if (this.endsWithNewline) {
				this.GenerationEnvironment.Append(text, 0, (text.Length - this.currentIndent.Length));
			}
			else {
				this.GenerationEnvironment.Append(text);
			}
		}

		public void WriteLine(string text) {
			this.Write(text);
			this.GenerationEnvironment.AppendLine();
			this.endsWithNewline = true;
		}

		public void Write(string format, params object[] args) {
			this.Write(string.Format(System.Globalization.CultureInfo.CurrentCulture, format, args));
		}

		public void WriteLine(string format, params object[] args) {
			this.WriteLine(string.Format(System.Globalization.CultureInfo.CurrentCulture, format, args));
		}

		public void Error(string message) {
			System.CodeDom.Compiler.CompilerError error = new System.CodeDom.Compiler.CompilerError();
			error.ErrorText = message;
			this.Errors.Add(error);
		}

		public void Warning(string message) {
			System.CodeDom.Compiler.CompilerError error = new System.CodeDom.Compiler.CompilerError();
			error.ErrorText = message;
			error.IsWarning = true;
			this.Errors.Add(error);
		}

		public void PushIndent(string indent) {
			if ((indent == null)) {
				throw new System.ArgumentNullException("indent");
			}

			this.currentIndent = (this.currentIndent + indent);
			this.IndentLengths.Add(indent.Length);
		}

		public string PopIndent() {
			string removedIndent = "";

			if ((this.IndentLengths.Count > 0)) {
				int indentLength = this.IndentLengths[(this.IndentLengths.Count - 1)];
				this.IndentLengths.RemoveAt((this.IndentLengths.Count - 1));

				if ((indentLength > 0)) {
					removedIndent = this.currentIndent.Substring((this.currentIndent.Length - indentLength));
					this.currentIndent = this.currentIndent.Remove((this.currentIndent.Length - indentLength));
				}
			}

			return removedIndent;
		}

		public void ClearIndent() {
			this.IndentLengths.Clear();
			this.currentIndent = "";
		}

		public BackupPageBase.ToStringInstanceHelper ToStringHelper {
			get {
				return this.toStringHelper;
			}
		}

		public class ToStringInstanceHelper {
			private System.IFormatProvider formatProvider = System.Globalization.CultureInfo.InvariantCulture;

			public ToStringInstanceHelper() {
			}

			public System.IFormatProvider FormatProvider {
				get {
					return this.formatProvider;
				}
				set {
					if ((value != null)) {
						this.formatProvider = value;
					}
				}
			}

			public string ToStringWithCulture(object objectToConvert) {
				if ((objectToConvert == null)) {
					throw new System.ArgumentNullException("objectToConvert");
				}

				System.Reflection.MethodInfo method = objectToConvert.GetType().GetMethod("ToString", new System.Type[] { typeof(System.IFormatProvider) });

				if ((method == null)) {
					return objectToConvert.ToString();
				}

				return ((string)(method.Invoke(objectToConvert, new object[] { this.formatProvider })));
			}
		}
	}
}
