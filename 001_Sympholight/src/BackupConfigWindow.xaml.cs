/*
 * Dialog for the backup settings held in the configuration: the enabled flag, the master or slave
 * role, the partner address and the backup project file path. The constructor copies the current
 * values into the controls. The OK and Apply buttons write them back through Save, which persists
 * the configuration to a file via the path helper and then invokes the ApplyConfigration callback.
 * Cancel closes the window without writing anything, so edits made since the last Apply are
 * discarded.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon;
using log4net;
using Torverex.Contracts.Internal;
using Microsoft.Win32;

namespace Sympholight
{
    /// <summary>
    /// Interaktionslogik für BackupConfigWindow.xaml
    /// </summary>
    public partial class BackupConfigWindow : RibbonWindow
    {
        #region Fields

        private readonly ILog logger;
        private readonly ISympholightConfigurationInternal configuration;
        private readonly IPathHelper pathHelper;
        /// <summary>
        /// Optional callback invoked at the end of every Save, from both OK and Apply. It may be
        /// left null.
        /// </summary>
        public System.Action ApplyConfigration; 

        #endregion

        #region Constructor

        public BackupConfigWindow(ISympholightConfigurationInternal configuration, IPathHelper pathHelper)
        {
            this.logger = LogManager.GetLogger("Sympholight", "ProjectModels");

            this.configuration = configuration;
            this.pathHelper = pathHelper;
            InitializeComponent();

            this.chbbackup.IsChecked = configuration.IsBackupEnabled;
            this.rbtMaster.IsChecked = configuration.IsBackupMaster;
            // The slave button is set to the inverse of the master flag, so exactly one role shows
            // as selected.
            this.rbtSlave.IsChecked = ((configuration.IsBackupMaster)? false : true);
            PartnerIp = configuration.GetBackupPartnerAddress().ToString();
            this.projpath.Text = configuration.BackupProjectFilePath;
        } 

        #endregion

        
        #region Dependency Properties

        public static readonly DependencyProperty PartnerIpProperty =
            DependencyProperty.Register("PartnerIp", typeof(string), typeof(BackupConfigWindow));

        public string PartnerIp
        {
            get { return (string)GetValue(PartnerIpProperty); }
            set { SetValue(PartnerIpProperty, value); }
        } 

        #endregion

        #region EventHandler

        private void HandleOkButtonClick(object sender, RoutedEventArgs e)
        {         
            Save();            
            Close();
        }

        private void HandleCancelButtonClick(object sender, RoutedEventArgs e)
        {           
            Close();
        }

        private void HandleApplyButtonClick(object sender, RoutedEventArgs e)
        {
            Save();
        }

        private void HandleBrowseButtonClick(object sender, RoutedEventArgs e)
        {
            // CheckFileExists makes the dialog reject names of files that do not exist, and the
            // filter offers only .sglight files.
            OpenFileDialog ofd = new OpenFileDialog { CheckFileExists = true, Filter = "Symphonie Projekt Datei (*.sglight) | *.sglight" };

            // ShowDialog returns a nullable bool, and anything other than true (cancelled or
            // closed) leaves the current path untouched.
            if (ofd.ShowDialog(Application.Current.MainWindow) != true)
                return;

            this.projpath.Text = ofd.FileName;
            // Focus is returned to this window after the file dialog closes.
            this.Focus();
        }

        private void TxtPartnerPort_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string text = e.Text;
            foreach (char c in text)
            {
                // If any character of the composed text is not a digit, the whole input is marked
                // handled and rejected. For example, "12a" inserts nothing at all, not "12".
                if (!Char.IsDigit(c) || Char.IsWhiteSpace(c))
                    e.Handled = true;
            }
        }

        #endregion

        #region Helper

        private void Save()
        {
            configuration.IsBackupEnabled = this.chbbackup.IsChecked == true;
            configuration.IsBackupMaster = this.rbtMaster.IsChecked == true;
            configuration.BackupProjectFilePath = this.projpath.Text;
            IPAddress partnerAddress;
            IPAddress.TryParse(PartnerIp ?? "", out partnerAddress);
            configuration.BackupPartnerAddress = (partnerAddress) != null ? partnerAddress.ToString() : "127.0.0.1";
            // SaveToFile returns a string. A non-null value is logged as a warning, but Save
            // continues and still invokes the callback.
            string configurationComponentName = configuration.SaveToFile(pathHelper);
            if (configurationComponentName != null)
            {
                logger.Warn(configurationComponentName);
            }
            ApplyConfigration?.Invoke();
        }

        #endregion 
    }
}
