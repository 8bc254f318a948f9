using System;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon;

namespace Sympholight
{
    /// <summary>
    /// Interaction logic for CrashWindow.xaml
    /// </summary>
    public partial class CrashWindow : RibbonWindow
    {
        /// <summary>
        /// Folder holding the log files; may be null, in which case neither link does anything with
        /// logs.
        /// </summary>
        private readonly string crashLogPath;

        public CrashWindow(string logPath)
        {
            InitializeComponent();

            this.crashLogPath = logPath;
        }

        /// <summary>
        /// Copies until Read returns 0 (end of stream) and writes only the bytes actually read, so
        /// a short final read is not padded.
        /// </summary>
        private void CopyStream(Stream source, Stream target)
        {
            int bytesRead;
            
            // A 64 KiB (0x10000) buffer is reused for every chunk.
            byte[] buffer = new byte[0x10000];
            
            while ((bytesRead = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                target.Write(buffer, 0, bytesRead);
            }
        }

        /// <summary>
        /// Packs every top-level *.log file into one package in the temp folder and offers it to
        /// mail. If packing fails or there is no folder, a plain mail link asks the user to attach
        /// the logs by hand.
        /// </summary>
        private void HandleSendMailHyperlinkClick(object sender, RoutedEventArgs e)
        {
            // Set only after the package is fully written and disposed, so a half-written archive
            // is never offered.
            bool useNoBackupFallback = false;
            string tempFilePath = null;

            if (this.crashLogPath != null && Directory.Exists(this.crashLogPath))
            {
                try
                {
                    // Fixed name: FileMode.CreateNew throws if the file is already there, and the
                    // catch below then falls back to the plain mail link.
                    tempFilePath = Path.Combine(Path.GetTempPath(), @"SympholightCrashLogs.sylog");

                    using (Package sylog = Package.Open(tempFilePath, FileMode.CreateNew))
                    {
                        // Only files directly in the folder are packed; subfolders are ignored.
                        foreach (FileInfo logFile in new DirectoryInfo(this.crashLogPath).GetFiles("*.log", SearchOption.TopDirectoryOnly))
                        {
                            // The part URI is built from the file name, so each file becomes one
                            // part at the package root.
                            PackagePart part = sylog.CreatePart(new Uri(@"/" + logFile.Name, UriKind.Relative), "Log");
                            // FileShare.ReadWrite lets a log that the logger still holds open be
                            // read.
                            using (FileStream stream = new FileStream(logFile.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                if (part != null)
                                {
                                    CopyStream(stream, part.GetStream());
                                }
                            }
                        }

                        // Reached only when every file copied without an exception.
                        useNoBackupFallback = true;
                    }
                }
                catch (Exception)
                {
                }
            }

            // The archive exists, so look for an installed Outlook that can attach it directly.
            if (useNoBackupFallback)
            {
                string outlookLocation = null;
                
                // Checks the 64-bit registry view first. The loop stops at the first version whose
                // InstallRoot has a default value.
                using (var view = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64))
                {
                    foreach (var version in new[] { "15.0", "14.0", "13.0", "15.0", "14.0", "13.0", "12.0", "11.0" })
                    {
                        if (outlookLocation != null)
                            break;

                        try
                        {
                            using (var key = view.OpenSubKey(@"SOFTWARE\Microsoft\Office\" + version + @"\Outlook\InstallRoot"))
                            {
                                if (key != null)
                                {
                                    outlookLocation = key.GetValue(null, null) as string;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // No Outlook.
                        }
                    }
                }

                // Outlook may be registered only in the 32-bit view, so that view is tried next.
                if (outlookLocation == null)
                {
                    using (var view = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32))
                    {
                        foreach (var version in new[] { "15.0", "14.0", "13.0", "15.0", "14.0", "13.0", "12.0", "11.0" })
                        {
                            if (outlookLocation != null)
                                break;

                            try
                            {
                                using (var key = view.OpenSubKey(@"SOFTWARE\Microsoft\Office\" + version + @"\Outlook\InstallRoot"))
                                {
                                    if (key != null)
                                    {
                                        outlookLocation = key.GetValue(null, null) as string;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // No Outlook.
                            }
                        }
                    }
                }

                // InstallRoot names a folder; the executable inside it is what gets started.
                if (outlookLocation != null)
                    outlookLocation = Path.Combine(outlookLocation, @"outlook.exe");

                // The registry entry can outlive an uninstall, so the file itself is checked.
                if (outlookLocation != null && File.Exists(outlookLocation))
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(outlookLocation, @"/a """ + tempFilePath + @""" /f ""ipm.note"" /m ""Please send an email to support@vendor.example with any additional information about what was happening when the crash occurred""\0"));
                }
                else
                {
                    // A mail link cannot carry an attachment, so the body only names the archive
                    // path for the user to attach.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(@"mailto:support@vendor.example?subject=Sympholight%20crash%20log&body=" + Uri.EscapeUriString(tempFilePath)));
                }
            }
            else
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(@"mailto:support@vendor.example?subject=" + Uri.EscapeUriString("Sympholight crash log") + "&body=" + Uri.EscapeUriString("Please attach the log files from the Log directory of your Sympholight install to the email before sending it.")));
            }
        }

        private void HandleOpenLogDirectoryHyperlinkClick(object sender, RoutedEventArgs e)
        {
            // Starting a folder path opens it in the shell's file browser.
            if (this.crashLogPath != null)
            {
                System.Diagnostics.Process.Start(this.crashLogPath);
            }
        }
    }
}
