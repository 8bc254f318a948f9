/*
 * Provides a fixed scene model for a paste. Its name is always Paste and it always reports itself
 * dirty, and writes to either property are ignored. Its device functions are every function that
 * the group's layout returns for the group's items, and every one of them starts out as a touched
 * device.
 */
using Torverex.Base.Collections;
using Torverex.Devices.Contracts.Internal.Configuration;
using SympholightCore.Arrangement;
using System.Collections.Generic;

namespace A
{
	internal sealed class PasteSceneModel : Sympholight.ContentTab.Scenes.SceneModelBase
	{
		public override string Name
		{
			get
			{
				return "Paste";
			}
			set
			{
			}
		}

		public override bool IsDirty
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		public PasteSceneModel(SceneModel sceneModel, Torverex.Devices.Arrangement.LayoutGroup group, Sympholight.ContentTab.Scenes.SceneModelManager editor)
			: base(sceneModel)
        {
			Group = group;
			Editor = editor;
			IList<IDeviceFunction> list = new List<IDeviceFunction>();
			// The layout appends the functions for the group's items of the group's function class
			// to list.
			Group.Layout.GetFunctionsForItems(Group.Items, Group.FunctionClass, list);
			ObservableRangeCollection<IDeviceFunction> items = new ObservableRangeCollection<IDeviceFunction>(list);
			DeviceFunctions = new System.Collections.ObjectModel.ReadOnlyObservableCollection<IDeviceFunction>(items);
			TouchedDevices = new HashSet<IDeviceFunction>();
			foreach (IDeviceFunction deviceFunction in items)
			{
				TouchedDevices.Add(deviceFunction);
			}
		}
	}
}
