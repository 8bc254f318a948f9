namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
	/// <summary>
	/// Where the device type icons of the controller tree are: the tool's device icon folder
	/// (the one the show tree's icon provider reads), one image per device type identifier.
	/// </summary>
	internal static class ResourceNames
	{
		public const string IMAGE_DEVICE_TYPE_ICON_PATH = "pack://application:,,,/Images/NewDeviceIcons/";

		public const string IMAGE_DEVICE_TYPE_EXTENSION = ".png";

		public const string IMAGE_DEVICE_TYPE_DEFAULT = IMAGE_DEVICE_TYPE_ICON_PATH + "Default" + IMAGE_DEVICE_TYPE_EXTENSION;
	}
}
