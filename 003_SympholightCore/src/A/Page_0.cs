/*
 * Holds two template renderers. TimeSync builds an HTML fragment for time settings; Page emits C#
 * source text for a settings page class. TimeSync's constructor takes one snapshot from the
 * DateTimeProvider: the time zone names, plus the current date and time split into padded fields.
 * Its TransformText writes status messages, a time zone list with at most one selected entry and,
 * when editing is allowed, date, time and NTP server rows. Page instead needs two public fields
 * assigned before TransformText runs. Both classes append to their base class's builder and return
 * its full content.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace A
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class TimeSync : TimeSyncBase
    {
        /// <summary>
        /// True when the provider does not default to UTC. It adds an extra option before the
        /// provider's zones, and that option is the one matched when TimezoneIndex is -1.
        /// </summary>
        private readonly bool offerDefaultTimeZone;
        private readonly System.Collections.ObjectModel.ReadOnlyCollection<string> timeZones;
        /// <summary>
        /// Position of the selected zone in timeZones, or -1 for the extra option. Any other value
        /// gives no entry the WSW.P text written for a matching index.
        /// </summary>
        private readonly int timezoneIndex;
        private readonly bool canSetDateTime;
        private readonly string ntpServer;
        /// <summary>
        /// Date and time parts are stored pre-formatted as strings; all except the year are
        /// zero-padded to two digits.
        /// </summary>
        private readonly string day;
        private readonly string month;
        private readonly string year;
        private readonly string hour;
        private readonly string minute;
        private readonly string second;
        private readonly string failureMessage;
        private readonly string successMessage;

        /// <summary>
        /// provider must be non-null. Its DefaultToUtc, Timezones and Now are each read here, so
        /// the page shows the state at construction, not at TransformText time.
        /// </summary>
        public TimeSync(SympholightCore.AppConfiguration.DateTimeProvider provider, int selectedTimezone, bool textBoxesEditable, string ntpServer, string failureMessage = null, string successMessage = null)
        {
				var systemClockIsNotUtc = !provider.DefaultToUtc;
				
				this.offerDefaultTimeZone = systemClockIsNotUtc;
				this.timezoneIndex = selectedTimezone;
				this.canSetDateTime = textBoxesEditable;
				this.ntpServer = ntpServer;
				this.failureMessage = failureMessage;
				this.successMessage = successMessage;

				var timezones = new List<string>();
				// AsReadOnly wraps the list rather than copying it, so the names the loop adds
				// below are visible through timeZones even though the wrapper is created first.
				this.timeZones = timezones.AsReadOnly();
				for (int i = 0; i < provider.Timezones.Count; i++)
				{
					// Only DisplayName is kept; the later rendering refers to each zone by its
					// position, which matches the provider's order.
					timezones.Add(provider.Timezones[i].DisplayName);
				}

				// Now is read once so that all six parts come from the same instant; separate
				// reads could mix values across a second or day boundary.
				var time = provider.Now;
				// D2 pads single digits. Example: 7:05:09 on 3 March gives hour "07", minute "05",
				// second "09", day "03" and month "03"; the year stays unpadded.
				this.day = time.Day.ToString("D2");
				this.month = time.Month.ToString("D2");
				this.year = time.Year.ToString();
				this.hour = time.Hour.ToString("D2");
				this.minute = time.Minute.ToString("D2");
				this.second = time.Second.ToString("D2");
        }

        /// <summary>
        /// Returns the whole builder content. A repeated call on the same instance continues both
        /// the text and the row striping.
        /// </summary>
        public virtual string TransformText()
        {
            if (!string.IsNullOrEmpty(this.FailureMessage))
            {
                this.Write("\t\t\t<span class=\"error\">\r\n\t\t\t\t");
                this.Write(this.ToStringHelper.ToStringWithCulture(this.FailureMessage));
                this.Write("\r\n\t\t\t</span>\r\n");
            }
            this.Write(WSW.P(139784));
            if (!string.IsNullOrEmpty(this.SuccessMessage))
            {
                this.Write(WSW.P(175974));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.SuccessMessage));
                this.Write("\r\n\t\t\t</span>\r\n");
            }
            this.Write(WSW.P(285421));
            // CanSetDateTime picks one of two fragments here, and it also decides whether the
            // date, time and NTP rows are written at the end.
            if (this.CanSetDateTime)
            {
                this.Write(WSW.P(285637));
            }
            else
            {
                this.Write(WSW.P(285758));
            }
            this.Write(WSW.P(180445));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
            this.Write(WSW.P(285823));
            // The extra option is written before the list only when the system clock is not UTC.
            if (this.OfferDefaultTimeZone)
            {
                this.Write(WSW.P(286193));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.TimezoneIndex == -1 ? WSW.P(215505) : ""));
                this.Write(WSW.P(286218));
            }
            // Each zone becomes one entry that contains its list position i and its display name.
            for (int i = 0; i < this.TimeZones.Count; i++)
            {
                this.Write(WSW.P(286193));
                // At most one loop entry gets the extra text: the one whose position equals
                // TimezoneIndex.
                this.Write(this.ToStringHelper.ToStringWithCulture(this.TimezoneIndex == i ? WSW.P(215505) : ""));
                this.Write(WSW.P(286295));
                // i is an int, so the helper formats it through int.ToString(IFormatProvider) with
                // the invariant culture.
                this.Write(this.ToStringHelper.ToStringWithCulture(i));
                this.Write(WSW.P(188068));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.TimeZones[i]));
                this.Write(WSW.P(286312));
            }
            this.Write(WSW.P(286337));
            if (this.CanSetDateTime)
            {
                this.Write(WSW.P(286783));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
                this.Write(WSW.P(287181));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.Day));
                this.Write(WSW.P(287705));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.Month));
                this.Write(WSW.P(287955));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.Year));
                this.Write(WSW.P(288211));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.Hour));
                this.Write(WSW.P(288461));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.Minute));
                this.Write(WSW.P(288715));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.Second));
                this.Write(WSW.P(288969));
                // CurrentRowClass returns the class the next row would get, without flipping the
                // flag. Example: the call above returns odd and the date row's call returns even,
                // leaving the flag true, so this row is odd.
                this.Write(this.ToStringHelper.ToStringWithCulture(this.CurrentRowClass()));
                this.Write(WSW.P(289743));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.NtpServer));
                this.Write(WSW.P(290167));
            }
            return this.GenerationEnvironment.ToString();
        }

        public bool OfferDefaultTimeZone { get { return this.offerDefaultTimeZone; } }
        public System.Collections.ObjectModel.ReadOnlyCollection<string> TimeZones { get { return this.timeZones; } }
        public int TimezoneIndex { get { return this.timezoneIndex; } }
        public bool CanSetDateTime { get { return this.canSetDateTime; } }
        public string NtpServer { get { return this.ntpServer; } }
        public string Day { get { return this.day; } }
        public string Month { get { return this.month; } }
        public string Year { get { return this.year; } }
        public string Hour { get { return this.hour; } }
        public string Minute { get { return this.minute; } }
        public string Second { get { return this.second; } }
        public string FailureMessage { get { return this.failureMessage; } }
        public string SuccessMessage { get { return this.successMessage; } }

        private bool firstOdd = true;
        public string NextRowClass() { var result = firstOdd ? "odd" : "even"; firstOdd = !firstOdd; return result; }
        /// <summary>
        /// Makes the same choice as NextRowClass but leaves the flag alone, so calling it never
        /// shifts the classes of later rows.
        /// </summary>
        public string CurrentRowClass() { var result = firstOdd ? "odd" : "even"; return result; }
    }

    
    /// <summary>
    /// Generates C# source for a partial settings page class from the two fields below, rather than
    /// HTML.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class Page : PageBase
    {
        
        /// <summary>
        /// Name of the generated partial class; it must be non-null before TransformText, because
        /// ToStringWithCulture throws on null.
        /// </summary>
        public string SettingsPageBaseClass;
        
        /// <summary>
        /// Type name that the generated Compose method instantiates with a parameterless
        /// constructor; the same non-null rule applies.
        /// </summary>
        public string IdLocator;
        
        public Page()
        {
        }
        
        /// <summary>
        /// Emits a complete file: using directives, a namespace, and a class deriving from
        /// PartialSettingsPageBase whose Compose override calls ComposeViewModel with a new
        /// IdLocator instance. Example: SettingsPageBaseClass "NetworkPage" and IdLocator
        /// "NetworkIds" give "public partial class NetworkPage : PartialSettingsPageBase" and
        /// "this.ComposeViewModel(new NetworkIds());".
        /// </summary>
        public virtual string TransformText()
        {
            this.Write("using System;\r\nusing System.Collections.Generic;\r\nusing System.Collections;\r\nusin" +
                    "g System.Linq;\r\nusing SympholightGUI.Contracts;\r\nusing System.IO;\r\n\r\nnamespace " +
                    "SympholightGUI.Settings\r\n{\r\n\tpublic partial class ");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.SettingsPageBaseClass));
            this.Write(" : PartialSettingsPageBase\r\n\t{\r\n\t\tprotected override void Compose()\r\n\t\t{\r\n\t\t\tth" +
                    "is.ComposeViewModel(new ");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.IdLocator));
            this.Write("());\r\n\t\t}\r\n\t}\r\n}");
            return this.GenerationEnvironment.ToString();
        }
    }
}
