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

		public void Write(string x) {
			if (string.IsNullOrEmpty(x)) {
				return;
			}

			if (this.GenerationEnvironment.Length == 0 || this.endsWithNewline) {
				this.GenerationEnvironment.Append(this.currentIndent);
				this.endsWithNewline = false;
			}

			if (x.EndsWith(Environment.NewLine, StringComparison.CurrentCulture)) {
				this.endsWithNewline = true;
			}

			if (this.currentIndent.Length == 0) {
				this.GenerationEnvironment.Append(x);
				return;
			}

			x = x.Replace(Environment.NewLine, Environment.NewLine + this.currentIndent);

			if (this.endsWithNewline) {
				this.GenerationEnvironment.Append(x, 0, (x.Length - this.currentIndent.Length));
			}
			else {
				this.GenerationEnvironment.Append(x);
			}
		}

		public void WriteLine(string x) {
			this.Write(x);
			this.GenerationEnvironment.AppendLine();
			this.endsWithNewline = true;
		}

		public void Write(string x, params object[] x0) {
			this.Write(string.Format(CultureInfo.CurrentCulture, x, x0));
		}

		public void WriteLine(string x, params object[] x0) {
			this.WriteLine(string.Format(CultureInfo.CurrentCulture, x, x0));
		}

		public void Error(string x) {
			CompilerError x0 = new CompilerError();
			x0.ErrorText = x;
			this.Errors.Add(x0);
		}

		public void Warning(string x) {
			CompilerError x0 = new CompilerError();
			x0.ErrorText = x;
			x0.IsWarning = true;
			this.Errors.Add(x0);
		}

		public void PushIndent(string x) {
			if ((x == null)) {
				throw new ArgumentNullException("indent");
			}

			this.currentIndent = (this.currentIndent + x);
			this.IndentLengths.Add(x.Length);
		}

		public string PopIndent() {
			string x = "";

			if ((this.IndentLengths.Count > 0)) {
				int x0 = this.IndentLengths[(this.IndentLengths.Count - 1)];
				this.IndentLengths.RemoveAt((this.IndentLengths.Count - 1));

				if ((x0 > 0)) {
					x = this.currentIndent.Substring((this.currentIndent.Length - x0));
					this.currentIndent = this.currentIndent.Remove((this.currentIndent.Length - x0));
				}
			}

			return x;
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

			public string ToStringWithCulture(object x) {
				if ((x == null)) {
					throw new System.ArgumentNullException("objectToConvert");
				}

				MethodInfo x0 = x.GetType().GetMethod("ToString", new Type[] { typeof(IFormatProvider) });

				if ((x0 == null)) {
					return x.ToString();
				}

				return ((string)(x0.Invoke(x, new object[] { this.formatProvider })));
			}
		}
	}
}
