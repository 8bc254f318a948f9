/*
 * Shows a progress window while a show is converted on a background thread. Assigning a non-null
 * ShowExporter subscribes to its ExportFinished event and starts a thread that runs Export.
 * ExportFinished may be raised on that worker thread, so every UI change is queued through the
 * Dispatcher. A CoreSCompatible export closes the window at once; any other export leaves it open
 * with the spinner hidden and a completion message. The cancel button aborts the thread and closes
 * the window.
 */
using ActiproSoftware.Windows.Controls.Ribbon;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using SympholightCore.ShowManagement.Persistence;

namespace Sympholight
{
    /// <summary>
    /// Interaction logic for ExportShowDialog.xaml
    /// </summary>
    public partial class ExportShowDialog : RibbonWindow
    {
        private Thread exportThread;
        private AsynchShowExporter showExporter;
        private string caption;
        private string messageBoxText;

        public ExportShowDialog()
        {
            // Both texts are set before InitializeComponent so the XAML sees them on load; their
            // setters raise no change notification, so later changes must be pushed to controls by
            // hand.
            Caption = "Show konvertieren";
            MessageBoxText = "Die Show wird konvertiert. Bitte warten...";
            InitializeComponent();
        }

        private void StartExportThread()
        {
            // The handler is attached before the thread starts, so a very fast export cannot
            // finish unobserved. Each non-null assignment attaches the handler again and starts
            // another thread.
            ShowExporter.ExportFinished += this.ExportFinished;
            exportThread = new Thread(ShowExporter.Export);
            exportThread.Start();
        }

        public string Caption
        {
            get { return caption; }
            private set { caption = value; }
        }

        public string MessageBoxText
        {
            get { return messageBoxText; }
            private set { messageBoxText = value; }
        }

        public AsynchShowExporter ShowExporter
        {
            get { return showExporter; }
            set
            {
                showExporter = value;
                if (showExporter != null) StartExportThread();
            }
        }

        /// <summary>
        /// After a finished export the button is relabelled, but this same handler still runs, so
        /// "Schließen" also goes through Abort before Close.
        /// </summary>
        private void HandleClickOnCancelClose(object sender, RoutedEventArgs e)
        {
            exportThread.Abort();
            Close();
        }

        private void ExportFinished(object sender, EventArgs eventArgs)
        {
            // The Close path returns early, so the completion message is shown only for exports
            // that are not CoreSCompatible.
            if(showExporter.CoreSCompatible){
                 Dispatcher.BeginInvoke(new Action(this.Close));
                 return;
            }
            this.Dispatcher.BeginInvoke(new Action(this.ExportFinishedEvent));
        }

        private void ExportFinishedEvent()
        {
            RingSpinner.Visibility = Visibility.Hidden;
            CancelCloseButton.Content = "Schließen";
            MessageBoxText = "Die Show wurde erfolgreich konvertiert." + Environment.NewLine + "Diese Meldung spiegelt nicht den Erfolg der 3D-Animation wieder.";
            // MessageBoxText does not notify bindings, so the TextBlock is updated directly.
            MessageTextBlock.Text = MessageBoxText;
        }

    }
}
