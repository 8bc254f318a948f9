using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;

namespace Sympholight.ShowDeviceTree
{
	/// <summary>
	/// Show tree node of one fixture (a system device), placed in a folder of its kind. The
	/// devices manager the tree passes is not needed by the node itself.
	/// </summary>
	public sealed class FixtureShowElement : ShowElement
	{
		private string name;

		public FixtureShowElement(ISystemDevice device, string folderName, IDevicesManager devicesManager)
		{
			Device = device;
			FolderName = folderName;
			name = device?.Name;
		}

		/// <summary>
		/// The fixture's device; null after <see cref="Cleanup"/>.
		/// </summary>
		public ISystemDevice Device { get; private set; }

		/// <summary>
		/// The folder the fixture is listed in.
		/// </summary>
		public string FolderName { get; }

		/// <summary>
		/// Takes a name the device already has (after a rename in the model) without renaming
		/// the device again.
		/// </summary>
		internal string NameInternal
		{
			set
			{
				name = value;
				OnPropertyChanged(nameof(Name));
			}
		}

		/// <summary>
		/// Setting the name renames the device; the tree follows through the model's attribute
		/// change (NameInternal).
		/// </summary>
		public override string Name
		{
			get => name;
			set
			{
				if (Device != null)
					Device.Name = value;
			}
		}

		public override bool IsEditable => Device != null;

		public override void Cleanup()
		{
			Device = null;
			base.Cleanup();
		}
	}
}
