using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Text;
using Torverex.Contracts.Internal;
using SympholightCore.Backup;
using A;

namespace SympholightCore.Http.Modules.UserInterface.Pages
{
    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class CorePage : CorePageBase
    {
        private bool alternate;

        private readonly bool enabled;
        private readonly bool isMaster;
        private readonly string partnerAddress;
        private readonly string showFile;
        private string failureMessage;
        private string successMessage;
        private readonly string backupStatus;
        private readonly bool backupResetEnabled;
        private readonly bool backupGiveControlBackEnabled;
        private readonly bool isCorePlattform;

        public CorePage(ISympholightConfigurationInternal configuration, IBackupManager backupManager)
        {
            enabled = configuration.IsBackupEnabled;
            isMaster = configuration.IsBackupMaster;
            partnerAddress = configuration.BackupPartnerAddress ?? System.Net.IPAddress.Any.ToString();
            showFile = configuration.BackupProjectFilePath ?? string.Empty;

            this.backupStatus = backupManager.GetStatusString();
            this.backupResetEnabled = backupManager.Enabled && backupManager.Status == SympholightCore.Backup.BackupStatus.Error;
            this.backupGiveControlBackEnabled = backupManager.Enabled && !backupManager.IsMaster && backupManager.Status.Equals(SympholightCore.Backup.BackupStatus.Backup);
            this.isCorePlattform = backupManager.IsCorePlatform;
        }

        public bool Enabled => enabled;

        public bool IsMaster => isMaster;

        public string PartnerAddress => partnerAddress;

        public string ShowFile => showFile;

        public string FailureMessage
        {
            get => failureMessage;
            set => failureMessage = value;
        }

        public string SuccessMessage
        {
            get => successMessage;
            set => successMessage = value;
        }

        public string BackupStatus => backupStatus;

        public bool BackupResetEnabled => backupResetEnabled;

        public bool BackupGiveControlBackEnabled => backupGiveControlBackEnabled;

        public bool IsCorePlattform => isCorePlattform;

        public string GetAlternateClass()
        {
            var s = alternate ? @"table_alternate" : @"table_standard";
            alternate = !alternate;
            return s;
        }

        /// <summary>
        /// Create the template output
        /// </summary>
        public virtual string Generate()
        {
            if (!string.IsNullOrEmpty(this.FailureMessage))
            {
                this.Write(@"<table class=""table_error""><tr valign=""top""><td><img src=""/resx/Error.png"" width=""16"" height=""16"" hspace=""5""></td><td>");
                this.Write(this.ToStringHelper.ToStringWithCulture(this.FailureMessage));
                this.Write(@"</td></tr></table>");
            }

            this.Write(@"
<form name=""wellform"" action=""/patterns/core"" method=""post"">
");

            if (!string.IsNullOrEmpty(this.SuccessMessage))
            {
                this.Write(@"<table class=""table_success""><tr valign=""top""><td><img src=""/resx/Success.png"" width=""16"" height=""16"" hspace=""5""></td><td>");
                this.Write(this.ToStringHelper.ToStringWithCulture(this.SuccessMessage));
                this.Write(@"</td></tr></table>");
            }

            this.Write(@"
<table class=""table_border"">
<tr><td class=""header"">Backup Settings</td></tr>
<tr class=""");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.GetAlternateClass()));
            this.Write(@""">
<td><table class=""table_grid"">
<tr><td>Enabled White Mode</td><td><input type=""checkbox"" id=""enabled"" name=""enabled"" ");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.Enabled ? "checked" : ""));
            this.Write(@"></input></td></tr>
");

            if (this.IsCorePlattform)
            {
                this.Write(@"<tr class=""");
                this.Write(this.ToStringHelper.ToStringWithCulture(this.GetAlternateClass()));
                this.Write(@""">
<td>Project File (optional)</td><td><input size=""30"" type=""text"" name=""showFile"" value=""");
                this.Write(this.ToStringHelper.ToStringWithCulture(System.Net.WebUtility.HtmlEncode(this.ShowFile)));
                this.Write(@""">
<input type=""submit"" value=""Auto-select from Showfolder"" onclick=""window.location.href='/patterns/backup/USE_LOCAL'; return false;""></input></td></tr>
");
            }
            else
            {
                this.Write(@"<tr class=""");
                this.Write(this.ToStringHelper.ToStringWithCulture(this.GetAlternateClass()));
                this.Write(@""">
<td>Project File (optional)</td><td><input size=""30"" type=""text"" name=""showFile"" value=""");
                this.Write(this.ToStringHelper.ToStringWithCulture(System.Net.WebUtility.HtmlEncode(this.ShowFile)));
                this.Write(@"""></td></tr>
");
            }

            this.Write(@"<tr class=""");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.GetAlternateClass()));
            this.Write(@"""><td>Partner Address</td><td><input type=""text"" name=""partnerAddress"" value=""");
            this.Write(this.ToStringHelper.ToStringWithCulture(System.Net.WebUtility.HtmlEncode(this.PartnerAddress)));
            this.Write(@"""></td></tr>
<tr class=""");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.GetAlternateClass()));
            this.Write(@""">
<td>This device is <b>Master</b>?</td><td><input type=""checkbox"" name=""isMaster"" ");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.IsMaster ? "checked" : ""));
            this.Write(@"></input></td></tr>
<tr><td colspan=""2""><hr/></td></tr>
<tr class=""");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.GetAlternateClass()));
            this.Write(StringTable.Get(183023));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.GetAlternateClass()));
            this.Write(@"""><td>Backup Status</td>
	<td>");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.BackupStatus));
            this.Write(@"</td></tr>
<tr class=""");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.GetAlternateClass()));
            this.Write(@""">
<td>Give Backup back to master</td><td><input type=""submit"" value=""GIVE CONTROL BACK"" onClick=""window.location.href='/patterns/backup/GIVE_CONTROL_BACK'; return false;"" ");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.BackupGiveControlBackEnabled ? "" : "DISABLED"));
            this.Write(@"></input></td></tr>
<tr class=""");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.GetAlternateClass()));
            this.Write(@""">
<td>Reset -Mode to AUTO</td><td>  <input type=""submit"" value=""RESET"" onClick=""window.location.href='/patterns/backup/RESET'; return false;"" ");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.BackupResetEnabled ? "" : "DISABLED"));
            this.Write(@"></input></td></tr>
</table>
</td></tr></table>
</form>");
            return this.GenerationEnvironment.ToString();
        }
    }

    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class CorePageBase
    {
        private StringBuilder generationEnvironment;
        private CompilerErrorCollection errors;
        private List<int> indentLengths;
        private bool endsWithNewline;
        private IDictionary<string, object> session;
        private string currentIndent = "";
        private ToStringInstanceHelper toStringHelper = new ToStringInstanceHelper();

        /// <summary>
        /// The string builder that collects the generated output
        /// </summary>
        protected StringBuilder GenerationEnvironment
        {
            get
            {
                if (this.generationEnvironment == null)
                    this.generationEnvironment = new StringBuilder();
                return this.generationEnvironment;
            }
            set { this.generationEnvironment = value; }
        }

        /// <summary>
        /// The error collection for the generation process
        /// </summary>
        public CompilerErrorCollection Errors
        {
            get
            {
                if (this.errors == null)
                    this.errors = new CompilerErrorCollection();
                return this.errors;
            }
        }

        private List<int> IndentLengths
        {
            get
            {
                if (this.indentLengths == null)
                    this.indentLengths = new List<int>();
                return this.indentLengths;
            }
        }

        /// <summary>
        /// The indent that is put in front of every written line
        /// </summary>
        public string CurrentIndent
        {
            get { return this.currentIndent; }
        }

        public virtual IDictionary<string, object> Session
        {
            get { return this.session; }
            set { this.session = value; }
        }

        /// <summary>
        /// Appends text to the output, indenting every new line.
        /// </summary>
        public void Write(string textToAppend)
        {
            if (string.IsNullOrEmpty(textToAppend))
                return;
            if (this.GenerationEnvironment.Length == 0
                        || this.endsWithNewline)
            {
                this.GenerationEnvironment.Append(this.currentIndent);
                this.endsWithNewline = false;
            }
            if (textToAppend.EndsWith(Environment.NewLine, StringComparison.CurrentCulture))
                this.endsWithNewline = true;
            if (this.currentIndent.Length == 0)
            {
                this.GenerationEnvironment.Append(textToAppend);
                return;
            }
            textToAppend = textToAppend.Replace(Environment.NewLine, Environment.NewLine + this.currentIndent);
            if (this.endsWithNewline)
                this.GenerationEnvironment.Append(textToAppend, 0, textToAppend.Length - this.currentIndent.Length);
            else
                this.GenerationEnvironment.Append(textToAppend);
        }

        /// <summary>
        /// Appends text to the output and ends the line.
        /// </summary>
        public void WriteLine(string textToAppend)
        {
            this.Write(textToAppend);
            this.GenerationEnvironment.AppendLine();
            this.endsWithNewline = true;
        }

        /// <summary>
        /// Appends formatted text to the output.
        /// </summary>
        public void Write(string format, params object[] args)
        {
            this.Write(string.Format(System.Globalization.CultureInfo.CurrentCulture, format, args));
        }

        /// <summary>
        /// Appends formatted text to the output and ends the line.
        /// </summary>
        public void WriteLine(string format, params object[] args)
        {
            this.WriteLine(string.Format(System.Globalization.CultureInfo.CurrentCulture, format, args));
        }

        /// <summary>
        /// Adds an error to the code generation error collection.
        /// </summary>
        public void Error(string message)
        {
            CompilerError error = new CompilerError();
            error.ErrorText = message;
            this.Errors.Add(error);
        }

        /// <summary>
        /// Adds a warning to the code generation error collection.
        /// </summary>
        public void Warning(string message)
        {
            CompilerError error = new CompilerError();
            error.ErrorText = message;
            error.IsWarning = true;
            this.Errors.Add(error);
        }

        /// <summary>
        /// Increase the indent.
        /// </summary>
        public void PushIndent(string indent)
        {
            if (indent == null)
                throw new ArgumentNullException("indent");
            this.currentIndent = this.currentIndent + indent;
            this.IndentLengths.Add(indent.Length);
        }

        /// <summary>
        /// Removes the last indentation level added by PushIndent
        /// </summary>
        public string PopIndent()
        {
            string returnValue = "";
            if (this.IndentLengths.Count > 0)
            {
                int indentLength = this.IndentLengths[this.IndentLengths.Count - 1];
                this.IndentLengths.RemoveAt(this.IndentLengths.Count - 1);
                if (indentLength > 0)
                {
                    returnValue = this.currentIndent.Substring(this.currentIndent.Length - indentLength);
                    this.currentIndent = this.currentIndent.Remove(this.currentIndent.Length - indentLength);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Removes all indentation.
        /// </summary>
        public void ClearIndent()
        {
            this.IndentLengths.Clear();
            this.currentIndent = "";
        }

        /// <summary>
        /// The helper that turns template values into strings.
        /// </summary>
        public ToStringInstanceHelper ToStringHelper
        {
            get { return this.toStringHelper; }
        }

        public class ToStringInstanceHelper
        {
            private IFormatProvider formatProvider = System.Globalization.CultureInfo.InvariantCulture;

            /// <summary>
            /// The format provider used to format template output.
            /// </summary>
            public IFormatProvider FormatProvider
            {
                get { return this.formatProvider; }
                set
                {
                    if (value != null)
                        this.formatProvider = value;
                }
            }

            /// <summary>
            /// Formats the passed object with the format provider when it offers ToString(IFormatProvider).
            /// </summary>
            public string ToStringWithCulture(object objectToConvert)
            {
                if (objectToConvert == null)
                    throw new ArgumentNullException("anything");
                Type type = objectToConvert.GetType();
                System.Reflection.MethodInfo method = type.GetMethod("ToString", new Type[] { typeof(IFormatProvider) });
                if (method == null)
                    return objectToConvert.ToString();
                return (string)method.Invoke(objectToConvert, new object[] { this.formatProvider });
            }
        }
    }
}
