namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
    public partial class BootloaderLogic
    {
        /// <summary>
        /// Enabled only when at least one device is selected and every selected one is an online
        /// controller with ENet features (whose run level can be set).
        /// </summary>
        private bool EnterBootloader_CanExcute()
        {
            var devices = _vm.SelectedDevices;
            foreach (var device in devices)
            {
                if (!(device is ControllerViewModel controller) || !controller.IsOnline || !controller.AreENetFeaturesAvailable)
                    return false;
            }

            return devices.Count > 0;
        }
    }
}
