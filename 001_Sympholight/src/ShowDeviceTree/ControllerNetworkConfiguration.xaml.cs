/*
 * Hosts the controller network configuration view and disposes of its data context view model at
 * most once, when Dispose is called explicitly.
 */
using System;
using Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Sympholight.ShowDeviceTree
{
	public partial class ControllerNetworkConfiguration : UserControl, IDisposable
	{
		private bool disposed;

		public ControllerNetworkConfiguration()
		{
			InitializeComponent();
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool isDisposing)
		{
			if (!disposed)
			{
				if (isDisposing)
				{
					((ControllerNetworkConfigurationViewModel)DataContext)?.Dispose();
				}

				disposed = true;
			}
		}
	}
}
