/*
 * User control that, when disposed, also disposes its DataContext as a
 * ControllerNetworkConfigurationViewModel; the _disposed flag makes every Dispose call after the
 * first do nothing.
 */
using System;
using System.Windows.Controls;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.View
{
    /// <summary>
    /// Interaktionslogik für ControllerNetworkConfiguration.xaml
    /// </summary>
    public partial class ControllerNetworkConfiguration : UserControl, IDisposable
    {
        private bool _disposed;

        public ControllerNetworkConfiguration()
        {
            this.InitializeComponent();
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (!_disposed)
            {
                // A null DataContext is skipped by the null-conditional call, but a DataContext of
                // any other type makes the cast throw InvalidCastException.
                if (isDisposing)
                {
                    ((ViewModel.ControllerNetworkConfigurationViewModel)DataContext)?.Dispose();
                }
                _disposed = true;
            }
        }

    }
}
