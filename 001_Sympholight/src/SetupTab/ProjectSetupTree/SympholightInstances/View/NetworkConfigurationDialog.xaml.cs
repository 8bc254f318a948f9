/*
 * Dialog window that disposes the network configuration content it hosts when it closes, and
 * guards that disposal so it runs only once.
 */
using System;
using System.Windows;

namespace Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.View
{
    /// <summary>
    /// Interaction logic for NetworkConfigurationDialog.xaml
    /// </summary>
    public partial class NetworkConfigurationDialog : IDisposable
    {
        #region cTor

        public NetworkConfigurationDialog()
        {
            InitializeComponent();
        }
        #endregion

        #region CleanUp

        /// <summary>
        /// Makes repeated Dispose calls no-ops, e.g. the Closed handler followed by an explicit
        /// Dispose from the owner.
        /// </summary>
        private Boolean m_AlreadyDisposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(Boolean isDisposing)
        {
            if (m_AlreadyDisposed)
            {
                return;
            }


            if (isDisposing)
            {
                // The hosted element is released only on the explicit path; the null-conditional
                // skips it when it is absent.
                SympholightNetworkConfiguration?.Dispose();
            }

            m_AlreadyDisposed = true;
        }

        #endregion

        #region UI logic

        /// <summary>
        /// Closing the window is enough to release the hosted configuration.
        /// </summary>
        private void HandleNetworkConfigurationDialogClosed(Object sender, EventArgs e)
        {
            this.Dispose();
        }
        #endregion UI logic
    }
}
