/*
 * Shows the release notes held in an RTF resource, filling its placeholders with the assembly's
 * version, service release number and file date, and remembers in user settings which version was
 * shown so AlreadyShown can skip repeat showings.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Torverex.Base.Utils.CustomAttributes;
using Torverex.Base.Utils;
using Sympholight.Properties;
using A;

namespace Sympholight
{
	public partial class WindowChanges
	{

		#region Fields
		private readonly Version version = Assembly.GetExecutingAssembly().GetName().Version;
		/// <summary>
		/// Read once per window from an assembly attribute; a nonzero value adds a service-release
		/// part to the notes heading.
		/// </summary>
		private readonly ushort svcReleaseNumber = ((ApplicationServiceReleaseVersionNumberAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(ApplicationServiceReleaseVersionNumberAttribute), OF.IQ(6166) != 0)[OF.IQ(6170)]).ServiceReleaseNumber;

		#endregion


		#region Constructors
		public WindowChanges()
		{
			this.InitializeComponent();
			this.DocumentName += MF.IQ(35486) + this.version.ToVersionString(this.svcReleaseNumber);
			this.Loaded += delegate
			{
				DateTime dateModified = File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location);

				string content = Sympholight.Properties.Resources.changes;
				content = content.Replace(MF.IQ(53692), string.Format(MF.IQ(53735), this.version.Major, this.version.Minor) + (this.svcReleaseNumber != 0 ? string.Format(MF.IQ(53750), this.svcReleaseNumber) : string.Empty));
				content = content.Replace(MF.IQ(53763), string.Format(MF.IQ(53586), this.version.Major, this.version.Minor, this.version.Build));
				// The date is the executable file's last write time, passed as month, day, year.
				content = content.Replace(MF.IQ(53804), string.Format(MF.IQ(53831), dateModified.Month, dateModified.Day, dateModified.Year));

				// Encoding.Default turns the text into bytes in the system's ANSI code page before
				// the RTF reader parses it.
				using (var ms = new MemoryStream(Encoding.Default.GetBytes(content)))
				{
					this.rtf.Selection.Load(ms, DataFormats.Rtf);
				}
			};
		}
		#endregion


		#region Properties
		public bool AlreadyShown
		{
			get
			{
				// Must match the string stored on close; revision and service release number take
				// no part in the comparison.
				var n = string.Format(MF.IQ(53586), this.version.Major, this.version.Minor, this.version.Build);
				return Settings.Default.WhatsNewShown == n;
			}
		}

		#endregion


		#region Methods event handlers
		private void HandleClickOkChangesRtf(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void HandleWindowClosedMessage(object sender, EventArgs e)
		{
			Settings.Default.WhatsNewShown = string.Format(MF.IQ(53586), this.version.Major, this.version.Minor, this.version.Build);
			Settings.Default.Save();
		}
		#endregion

	}
}
