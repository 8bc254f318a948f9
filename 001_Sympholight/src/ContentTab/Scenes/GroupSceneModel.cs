using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using SympholightCore.Arrangement;

namespace Sympholight.ContentTab.Scenes
{
    /// <summary>
    /// Scene model of a layout group (a DALI ballast group) that no scene is selected for: its
    /// device functions are the group's functions, for the offline scenes of the group.
    /// </summary>
    internal sealed class GroupSceneModel : SceneModelBase
    {
        public GroupSceneModel(SceneModel model, LayoutGroup group, SceneModelManager editor)
            : base(model)
        {
            Group = group;
            Editor = editor;
            Name = group.Name;

            var functions = new ObservableCollection<IDeviceFunction>();
            group.Layout.GetFunctionsForItems(group.Items, group.FunctionClass, functions);
            DeviceFunctions = new ReadOnlyObservableCollection<IDeviceFunction>(functions);
            TouchedDevices = new HashSet<IDeviceFunction>();
        }
    }
}
