/*
 * Backs a command that opens the web interface of each selected controller. It is enabled only
 * when the selection is non-empty and every selected item is an online ControllerViewModel
 * reporting a web interface.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using Sympholight.Common.Commands;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
	public class OpenWebInterfaceLogic
	{
		private readonly ControllersInProjectTreeVm _vm;
		private readonly ICommand _cmd;

		public OpenWebInterfaceLogic(ControllersInProjectTreeVm vm)
		{
			_vm = vm;
			_cmd = new RelayCommand(DoOpenWebInterface, CanOpenWebInterface);
		}

		public ICommand OpenWebInterfaceCmd => _cmd;

		private bool ResetCommandExecute()
		{
			var listBoxSelectedItems = _vm.SelectedDevices;

			foreach (var dev in listBoxSelectedItems)
			{
				if (!(dev is ControllerViewModel controller) || !controller.IsOnline || !controller.HasWebInterface)
					return false;
			}

			return listBoxSelectedItems.Count > 0;
		}

		private bool CanOpenWebInterface(object parameter) => ResetCommandExecute();

		private void DoOpenWebInterface(object parameter)
		{
			var modelItem = _vm.SelectedDevices;
			for (var i = 0; i < modelItem.Count; i++)
			{
				if (modelItem[i] is ControllerViewModel controller && !string.IsNullOrEmpty(controller.Ip)
					&& Uri.TryCreate("http://" + controller.Ip, UriKind.Absolute, out var address) && address.Scheme == Uri.UriSchemeHttp)
					Process.Start(address.AbsoluteUri);
			}
		}
	}
}
