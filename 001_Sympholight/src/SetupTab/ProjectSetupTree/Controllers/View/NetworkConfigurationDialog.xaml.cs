/*
 * Dialog that hosts a network configuration control and disposes it once, either through Dispose
 * or when the window closes.
 */
using System;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.View
{
    public partial class NetworkConfigurationDialog : RibbonWindow, IDisposable
    {
        private bool isDisposed;

        public NetworkConfigurationDialog()
        {
            InitializeComponent();
        }

        #region IDisposable members

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            // The flag turns repeated calls into no-ops, such as an explicit Dispose after the
            // Closed handler has already run.
            if (!this.isDisposed)
            {
                if (isDisposing)
                {
                    // The null-conditional call covers a control that was never created.
                    networkConfigWindowControl?.Dispose();
                }
                this.isDisposed = true;
            }
        }
        #endregion

        private void HandleNetworkConfigurationDialogClosed(object? sender, EventArgs e)
        {
            Dispose();
        }
    }
}
