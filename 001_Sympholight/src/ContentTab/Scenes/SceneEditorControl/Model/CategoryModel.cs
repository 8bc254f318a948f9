/*
 * Groups a fixed set of device models with the device function class that describes them. The list
 * is exposed through AsReadOnly, a read-only wrapper over the list passed in, so callers cannot
 * add or remove devices through it, but later changes to that original list still show through.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Devices.Contracts.Internal.Configuration;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.Model
{
    public class CategoryModel
    {
        private readonly ReadOnlyCollection<DeviceModel> _devicesInternal;
        private readonly IDeviceFunctionClass _deviceDescription;

        internal CategoryModel(List<DeviceModel> devices, IDeviceFunctionClass deviceDescription)
        {
            _devicesInternal = devices.AsReadOnly();
            _deviceDescription = deviceDescription;
        }

        internal ReadOnlyCollection<DeviceModel> Devices => _devicesInternal;

        internal IDeviceFunctionClass DeviceDescription => _deviceDescription;
    }
}
