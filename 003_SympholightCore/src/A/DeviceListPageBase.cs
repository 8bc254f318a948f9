namespace A {
	using System;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Reflection;
	using System.Text;

	[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
	public class DeviceListPageBase {
		private StringBuilder generationEnvironment;
		private CompilerErrorCollection errors;
		private List<int> indentLengths;
		private string currentIndent = "";
		private bool endsWithNewline;
		private IDictionary<string, object> session;
		private DeviceListPageBase.ToStringInstanceHelper toStringHelper = new DeviceListPageBase.ToStringInstanceHelper();

		public DeviceListPageBase() {
		}

		protected StringBuilder GenerationEnvironment {
			get {
				if (this.generationEnvironment == null) {
					this.generationEnvironment = new StringBuilder();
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
					this.errors = new CompilerErrorCollection();
				}

				return this.errors;
			}
		}

		private List<int> IndentLengths {
			get {
				if (this.indentLengths == null) {
					this.indentLengths = new List<int>();
				}

				return this.indentLengths;
			}
		}

		public string CurrentIndent {
			get {
				return this.currentIndent;
			}
		}

		public virtual IDictionary<string, object> Session {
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

			if (text.EndsWith(Environment.NewLine, StringComparison.CurrentCulture)) {
				this.endsWithNewline = true;
			}

			if (this.currentIndent.Length == 0) {
				this.GenerationEnvironment.Append(text);
				return;
			}

			text = text.Replace(Environment.NewLine, Environment.NewLine + this.currentIndent);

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
			this.Write(string.Format(CultureInfo.CurrentCulture, format, args));
		}

		public void WriteLine(string format, params object[] args) {
			this.WriteLine(string.Format(CultureInfo.CurrentCulture, format, args));
		}

		public void Error(string message) {
			CompilerError error = new CompilerError();
			error.ErrorText = message;
			this.Errors.Add(error);
		}

		public void Warning(string message) {
			CompilerError error = new CompilerError();
			error.ErrorText = message;
			error.IsWarning = true;
			this.Errors.Add(error);
		}

		public void PushIndent(string indent) {
			if ((indent == null)) {
				throw new ArgumentNullException("indent");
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

		public DeviceListPageBase.ToStringInstanceHelper ToStringHelper {
			get {
				return this.toStringHelper;
			}
		}

		public class ToStringInstanceHelper {
			private System.IFormatProvider formatProvider = CultureInfo.InvariantCulture;

			public ToStringInstanceHelper() { }

			public IFormatProvider FormatProvider {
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

				MethodInfo method = objectToConvert.GetType().GetMethod("ToString", new Type[] { typeof(IFormatProvider) });

				if ((method == null)) {
					return objectToConvert.ToString();
				}

				return ((string)(method.Invoke(objectToConvert, new object[] { this.formatProvider })));
			}
		}
	}
}
