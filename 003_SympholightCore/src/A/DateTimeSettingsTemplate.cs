namespace A {
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Text;
    using System.Collections.ObjectModel;
    using System.Globalization;


    [GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "17.0.0.0")]
    internal class DateTimeSettingsTemplate : DateTimeSettingsTemplateBase {
        private readonly bool offerDefaultTimeZone;

        private readonly ReadOnlyCollection<string> timeZones;

        private readonly int timezoneIndex;

        private readonly bool canSetDateTime;

        private readonly string ntpServer;

        private readonly string day;

        private readonly string month;

        private readonly string year;

        private readonly string hour;

        private readonly string minute;

        private readonly string second;

        private readonly string failureMessage;

        private readonly string successMessage;

        private bool isEvenRow = true;

        public DateTimeSettingsTemplate(SympholightCore.AppConfiguration.DateTimeProvider dateTimeProvider, int timezoneIndex, bool canSetDateTime, string ntpServer, string failureMessage = null, string successMessage = null) {
            this.offerDefaultTimeZone = !dateTimeProvider.DefaultToUtc;
            this.timezoneIndex = timezoneIndex;
            this.canSetDateTime = canSetDateTime;
            this.ntpServer = ntpServer;
            this.failureMessage = failureMessage;
            this.successMessage = successMessage;
            List<string> timeZoneNames = new List<string>();
            this.timeZones = timeZoneNames.AsReadOnly();
            DateTime now;
            for (int i = 0; (i < dateTimeProvider.Timezones.Count); i = (i + 1)) {
                timeZoneNames.Add(dateTimeProvider.Timezones[i].DisplayName);
            }
            now = dateTimeProvider.Now;
            this.day = now.Day.ToString(OPS.K(307663));
            this.month = now.Month.ToString(OPS.K(307663));
            this.year = now.Year.ToString();
            this.hour = now.Hour.ToString(OPS.K(307663));
            this.minute = now.Minute.ToString(OPS.K(307663));
            this.second = now.Second.ToString(OPS.K(307663));
        }
        public virtual string TransformText() {
            if ((string.IsNullOrEmpty(this.FailureMessage) == false)) {
                this.Write(OPS.K(187734));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.FailureMessage));
                this.Write(OPS.K(187779));
            }
            this.Write(OPS.K(149237));
            if ((string.IsNullOrEmpty(this.SuccessMessage) == false)) {
                this.Write(OPS.K(187812));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.SuccessMessage));
                this.Write(OPS.K(187779));
            }
            this.Write(OPS.K(301237));
            if (this.CanSetDateTime) {
                this.Write(OPS.K(301453));
            }
            else {
                this.Write(OPS.K(301574));
            }
            this.Write(OPS.K(192283));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowStyle()));
            this.Write(OPS.K(301639));
            if (this.OfferDefaultTimeZone) {
                this.Write(OPS.K(302009));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.TimezoneIndex == -1 ? OPS.K(229663) : ""));
                this.Write(OPS.K(302034));
            }
            for (int i = 0; (i < this.TimeZones.Count); i = (i + 1)) {
                this.Write(OPS.K(302009));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.TimezoneIndex == i ? OPS.K(229663) : ""));
                this.Write(OPS.K(302111));
                this.Write(this.ToStringHelper.ToStringWithCulture(i));
                this.Write(OPS.K(199906));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.TimeZones[i]));
                this.Write(OPS.K(302128));
            }
            this.Write(OPS.K(302153));
            if (this.CanSetDateTime) {
                this.Write(OPS.K(302803));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowStyle()));
                this.Write(OPS.K(303201));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.Day));
                this.Write(OPS.K(303725));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.Month));
                this.Write(OPS.K(303975));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.Year));
                this.Write(OPS.K(304231));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.Hour));
                this.Write(OPS.K(304481));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.Minute));
                this.Write(OPS.K(304735));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.Second));
                this.Write(OPS.K(304989));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.CurrentRowStyle()));
                this.Write(OPS.K(305763));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.NtpServer));
                this.Write(OPS.K(306187));
            }
            return this.GenerationEnvironment.ToString();
        }

        public bool OfferDefaultTimeZone {
            get {
                return this.offerDefaultTimeZone;
            }
        }

        public ReadOnlyCollection<string> TimeZones {
            get {
                return this.timeZones;
            }
        }

        public int TimezoneIndex {
            get {
                return this.timezoneIndex;
            }
        }

        public bool CanSetDateTime {
            get {
                return this.canSetDateTime;
            }
        }

        public string NtpServer {
            get {
                return this.ntpServer;
            }
        }

        public string Day {
            get {
                return this.day;
            }
        }

        public string Month {
            get {
                return this.month;
            }
        }

        public string Year {
            get {
                return this.year;
            }
        }

        public string Hour {
            get {
                return this.hour;
            }
        }

        public string Minute {
            get {
                return this.minute;
            }
        }

        public string Second {
            get {
                return this.second;
            }
        }

        public string FailureMessage {
            get {
                return this.failureMessage;
            }
        }

        public string SuccessMessage {
            get {
                return this.successMessage;
            }
        }

        public string NextRowStyle() {
            string style = this.isEvenRow ? OPS.K(191309) : OPS.K(191302);
            this.isEvenRow = !this.isEvenRow;
            return style;
        }

        public string CurrentRowStyle() {
            string style = this.isEvenRow ? OPS.K(191309) : OPS.K(191302);
            return style;
        }
    }

    [GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "17.0.0.0")]
    internal class DateTimeSettingsTemplateBase {
        private global::System.Text.StringBuilder generationEnvironment;

        private global::System.CodeDom.Compiler.CompilerErrorCollection errors;

        private global::System.Collections.Generic.List<int> indentLengths;

        private string currentIndent = "";

        private bool endsWithNewline;

        private global::System.Collections.Generic.IDictionary<string, object> session;

        private ToStringInstanceHelper toStringHelper = new ToStringInstanceHelper();

        public DateTimeSettingsTemplateBase() {
        }

        protected System.Text.StringBuilder GenerationEnvironment {
            get {
                if ((this.generationEnvironment == null)) {
                    this.generationEnvironment = new global::System.Text.StringBuilder();
                }
                return this.generationEnvironment;
            }
            set {
                this.generationEnvironment = value;
            }
        }

        public global::System.CodeDom.Compiler.CompilerErrorCollection Errors {
            get {
                if ((this.errors == null)) {
                    this.errors = new global::System.CodeDom.Compiler.CompilerErrorCollection();
                }
                return this.errors;
            }
        }

        private global::System.Collections.Generic.List<int> IndentLengths {
            get {
                if ((this.indentLengths == null)) {
                    this.indentLengths = new global::System.Collections.Generic.List<int>();
                }
                return this.indentLengths;
            }
        }

        public string CurrentIndent {
            get {
                return this.currentIndent;
            }
        }

        public virtual global::System.Collections.Generic.IDictionary<string, object> Session {
            get {
                return this.session;
            }
            set {
                this.session = value;
            }
        }

        public void Write(string text) {
            if (string.IsNullOrEmpty(text) == true) {
                return;
            }
            if ((this.GenerationEnvironment.Length == 0) || this.endsWithNewline) {
                this.GenerationEnvironment.Append(this.currentIndent);
                this.endsWithNewline = false;
            }
            // Check if last character is a newline sequence. If so, hold off appending until 
            // we know there is nothing more to append to the current line.
            if (text.EndsWith(global::System.Environment.NewLine, global::System.StringComparison.CurrentCulture)) {
                this.endsWithNewline = true;
            }
            if (this.currentIndent.Length == 0) {
                this.GenerationEnvironment.Append(text);
                return;
            }
            // Break the string and append the prefix if there is one.
            text = text.Replace(global::System.Environment.NewLine, (global::System.Environment.NewLine + this.currentIndent));
            if (this.endsWithNewline) {
                this.GenerationEnvironment.Append(text, 0, (text.Length - this.currentIndent.Length));
                return;
            }
            this.GenerationEnvironment.Append(text);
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
            global::System.CodeDom.Compiler.CompilerError error = new global::System.CodeDom.Compiler.CompilerError();
            error.ErrorText = message;
            this.Errors.Add(error);
        }

        public void Warning(string message) {
            global::System.CodeDom.Compiler.CompilerError error = new global::System.CodeDom.Compiler.CompilerError();
            error.ErrorText = message;
            error.IsWarning = true;
            this.Errors.Add(error);
        }

        public void PushIndent(string indent) {
            if ((indent == null)) {
                throw new global::System.ArgumentNullException(OPS.K(191318));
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

        public ToStringInstanceHelper ToStringHelper {
            get {
                return this.toStringHelper;
            }
        }

        public class ToStringInstanceHelper {
            private global::System.IFormatProvider formatProvider = System.Globalization.CultureInfo.InvariantCulture;

            public ToStringInstanceHelper() {
            }

            public global::System.IFormatProvider FormatProvider {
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
                    throw new global::System.ArgumentNullException(OPS.K(368968));
                }
                global::System.Type type = objectToConvert.GetType();
                global::System.Reflection.MethodInfo method = type.GetMethod(OPS.K(368999), new global::System.Type[] {
                            typeof(global::System.IFormatProvider)});
                if ((method == null)) {
                    return objectToConvert.ToString();
                }
                else {
                    return ((string)(method.Invoke(objectToConvert, new object[] {
                                    this.formatProvider})));
                }
            }
        }
    }
}
