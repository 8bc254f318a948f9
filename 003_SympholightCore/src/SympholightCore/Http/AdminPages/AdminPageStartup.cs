using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal;
using Torverex.Sympholight.Engine.Management;
using SympholightCore.Http.Core;


namespace SympholightCore.Http.AdminPages
{
	[GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
	class AdminPageStartup: AdminPageBaseModuleBase
	{
		bool LineReturnToggle = false;
		readonly string _failureMessage, _successMessage;
		readonly bool _artNetEnabled;
		readonly bool _artNetSync;
		readonly bool _artNetUseOptimizedTiming;

		public AdminPageStartup(string failureMessage, string successMessage, bool artNetEnabled, bool artNetSync, bool artNetUseOptimizedTiming)
		{
			this._failureMessage = failureMessage;
			this._successMessage = successMessage;
			this._artNetEnabled = artNetEnabled;
			this._artNetSync = artNetSync;
			this._artNetUseOptimizedTiming = artNetUseOptimizedTiming;
		}

		public virtual string Generate()
		{
			if (!string.IsNullOrEmpty(FailureMessage)) {
				this.Write("<div class=\"alert error\"><p><strong>");
				this.Write(this.ToStringHelper.ToStringWithCulture(FailureMessage));
				this.Write("</strong></p></div>");
			}

			this.Write("	<h2>Setup New Sympholight Controller</h2>");
			if (!string.IsNullOrEmpty(SuccessMessage)) {
				this.Write("<div class=\"alert success\"><p><strong>");
				this.Write(this.ToStringHelper.ToStringWithCulture(SuccessMessage));
				this.Write("</strong></p></div>");
			}

			this.Write("	<div class=\"controls-separated\">");
			this.Write(this.ToStringHelper.ToStringWithCulture(Classes()));
			this.Write("		<fieldset>"
				+ "			<legend>1. Switch ArtNet<br /><small>If activated, SympholightCore will take over after this wizard.</small></legend>"
				+ "			<label class=\"switch\">"
				+ "				<input type=\"checkbox\" id=\"artnet\" name=\"artnet\" onchange=\"toggleArtNet(this)\" ");
			this.Write(this.ToStringHelper.ToStringWithCulture(ArtNetEnabled ? "checked" : ""));
			this.Write(">"
				+ "				<div class=\"slider\"></div>"
				+ "			</label>");
			this.Write(this.ToStringHelper.ToStringWithCulture(Classes()));
			this.Write("			<legend id=\"generalOptionsToggle\">2. Engine and Art-Net Sync<br /><small>Synchronize Sympholight Engine BPM with Art-Net BPM, or synchronize the ArtNet timing, globally. You can change both options, individually, while setting up your fixtures.</small></legend>"
				+ "			<label class=\"switch\">"
				+ "				<input type=\"checkbox\" id=\"artnet_sync\" name=\"artnet_sync\" onchange=\"toggleArtNetSympholightSync(this)\" ");
			this.Write(this.ToStringHelper.ToStringWithCulture(ArtNetSync ? "checked" : ""));
			this.Write(">"
				+ "				<div class=\"slider\"></div>"
				+ "			</label>");
			this.Write(this.ToStringHelper.ToStringWithCulture(Classes()));
			this.Write("			<legend id=\"channelOptionsToggle\">3. Legacy Art-Net support (optimized timing)<br /><small>Set this optimized timing for faster Art-Net acknowledge response for legacy controllers. Do not use, if you need to render DMX data using multiple max refresh rate (fixture normalization).</small></legend>"
				+ "			<label class=\"switch\">"
				+ "				<input type=\"checkbox\" id=\"artnet_optimization\" name=\"artnet_optimization\" onchange=\"toggleArtNetOptimization(this)\" ");
			this.Write(this.ToStringHelper.ToStringWithCulture(ArtNetUseOptimizedTiming ? "checked" : ""));
			this.Write(">"
				+ "				<div class=\"slider\"></div>"
				+ "			</label>"
				+ "		</fieldset>"
				+ "	</div>");
			return this.GenerationEnvironment.ToString();
		}

		public string FailureMessage
		{
			get { return _failureMessage; }
		}

		public string SuccessMessage
		{
			get { return _successMessage; }
		}

		public bool ArtNetEnabled
		{
			get { return _artNetEnabled; }
		}

		public bool ArtNetSync
		{
			get { return _artNetSync; }
		}

		public bool ArtNetUseOptimizedTiming
		{
			get { return _artNetUseOptimizedTiming; }
		}

		public string Classes() 
		{
			string result =  LineReturnToggle ? @"" : @""; 
			LineReturnToggle = !LineReturnToggle;
			return result;
		}
	}

	[GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
	class AdminPageBaseModuleBase
	{ 
		public AdminPageBaseModuleBase() {}

		private System.Text.StringBuilder generationEnvironmentField;
		private System.CodeDom.Compiler.CompilerErrorCollection errorsField;
		private List<int> indentLengthsField;
		private bool endsWithNewline;
		private IDictionary<string, object> sessionField;
		private string currentIndentField = "";
		private ToStringInstanceHelper toStringHelperField = new ToStringInstanceHelper();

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

		private List<int> indentLengths
		{
			get
			{
				if ((this.indentLengthsField == null))
				{
					this.indentLengthsField = new List<int>();
				}
				return this.indentLengthsField;
			}
		}
		
		/// <summary>
		/// The string appended to every line in a multi-line TEXTBLOCK (.NET 3.5 version)
		/// </summary>
		public string CurrentIndent
		{
			get
			{
				return this.currentIndentField;
			}
		}
		
		/// <summary>
		/// Optional property that allows the end-user of the TextTransformation class
		/// to store values across processing runs. This will not be used on the first
		/// run, but will be initialized to an empty dictionary
		/// </summary>
		public virtual IDictionary<string, object> Session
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
		
		/// <summary>
		/// Append the given text to the generated text
		/// </summary>
		/// <param name="textToAppend">The text to be appended</param>
		public void Write(string textToAppend)
		{
			if (string.IsNullOrEmpty(textToAppend))
			{
				return;
			}
			// If we're starting off, or if the previous text ended with a newline,
			// we have to append the current indent first.
			if (((this.GenerationEnvironment.Length == 0) 
						|| this.endsWithNewline))
			{
				this.GenerationEnvironment.Append(this.currentIndentField);
				this.endsWithNewline = false;
			}
			// Check if the current text ends with a newline
			if (textToAppend.EndsWith(Environment.NewLine, StringComparison.CurrentCulture))
			{
				this.endsWithNewline = true;
			}
			// This is an optimization. If the current indent is "", then we don't have to do any
			// of the more complex stuff further down.
			if ((this.currentIndentField.Length == 0))
			{
				this.GenerationEnvironment.Append(textToAppend);
				return;
			}
			// Everywhere there is a newline in the text, add an indent after it
			textToAppend = textToAppend.Replace(Environment.NewLine, (Environment.NewLine + this.currentIndentField));
			// If the text ends with a newline, then we should strip off the indent added at the very end
			// because the appropriate indent will be added when the next time Write() is called
			if (this.endsWithNewline)
			{
				this.GenerationEnvironment.Append(textToAppend, 0, (textToAppend.Length - this.currentIndentField.Length));
			}
			else
			{
				this.GenerationEnvironment.Append(textToAppend);
			}
		}
		
		/// <summary>
		/// Append a line to the text generated by the transformation
		/// </summary>
		/// <param name="textToAppend">The text to be appended</param>
		public void WriteLine(string textToAppend)
		{
			this.Write(textToAppend);
			this.GenerationEnvironment.AppendLine();
			this.endsWithNewline = true;
		}
		/// <summary>
		/// Append a formatted line to the text generated by the transformation
		/// </summary>
		/// <param name="format">The formatting</param>
		/// <param name="args">The args</param>
		public void Write(string format, params object[] args)
		{
			this.Write(string.Format(CultureInfo.CurrentCulture, format, args));
		}
		
		/// <summary>
		/// Append a formatted line to the text generated by the transformation
		/// </summary>
		/// <param name="format">The formatting</param>
		/// <param name="args">The args</param>
		public void WriteLine(string format, params object[] args)
		{
			this.WriteLine(string.Format(CultureInfo.CurrentCulture, format, args));
		}

		/// <summary>
		/// Add an error to the error collection
		/// </summary>
		/// <param name="message">The message of the error</param>
		public void Error(string message)
		{
			CompilerError _compilerError = new CompilerError();
			_compilerError.ErrorText = message;
			this.Errors.Add(_compilerError);
		}
		
		/// <summary>
		/// Add an warning to the error collection
		/// </summary>
		/// <param name="message">The message of the warning</param>
		public void Warning(string message)
		{
			CompilerError _compilerError = new CompilerError();
			_compilerError.ErrorText = message;
			_compilerError.IsWarning = true;
			this.Errors.Add(_compilerError);
		}
		
		/// <summary>
		/// Increase the indent
		/// </summary>
		/// <param name="indent">The indent</param>
		public void PushIndent(string indent)
		{
			if ((indent == null))
			{
				throw new ArgumentNullException("indent");
			}
			this.currentIndentField = (this.currentIndentField + indent);
			this.indentLengths.Add(indent.Length);
		}
		
		/// <summary>
		/// Remove the last indent that was added with PushIndent
		/// </summary>
		public string PopIndent()
		{
			string returnValue = "";
			if ((this.indentLengths.Count > 0))
			{
				int indentLength = this.indentLengths[(this.indentLengths.Count - 1)];
				this.indentLengths.RemoveAt((this.indentLengths.Count - 1));
				if ((indentLength > 0))
				{
					returnValue = this.currentIndentField.Substring((this.currentIndentField.Length - indentLength));
					this.currentIndentField = this.currentIndentField.Remove((this.currentIndentField.Length - indentLength));
				}
			}
			return returnValue;
		}
		
		/// <summary>
		/// Remove any indentation
		/// </summary>
		public void ClearIndent()
		{
			this.indentLengths.Clear();
			this.currentIndentField = "";
		}
		#region ToString Helpers

		public class ToStringInstanceHelper
		{
			private System.IFormatProvider formatProviderField  = CultureInfo.InvariantCulture;

			public System.IFormatProvider FormatProvider
			{
				get
				{
					return this.formatProviderField ;
				}
				set
				{
					if ((value != null))
					{
						this.formatProviderField  = value;
					}
				}
			}

			public string ToStringWithCulture(object objectToConvert)
			{
				if ((objectToConvert == null))
				{
					throw new ArgumentNullException("objectToConvert");
				}
				Type type = objectToConvert.GetType();
				MethodInfo method = type.GetMethod("ToString", new Type[] {
                            typeof(System.IFormatProvider)});
				if ((method == null))
				{
					return objectToConvert.ToString();
				}
				else
				{
					return ((string)(method.Invoke(objectToConvert, new object[] {
                                this.formatProviderField })));
				}
			}
		}

		public ToStringInstanceHelper ToStringHelper
		{
			get
			{
				return this.toStringHelperField;
			}
		}
		#endregion
	}
}
