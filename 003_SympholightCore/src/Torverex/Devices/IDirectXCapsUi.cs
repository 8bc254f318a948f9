using System;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.License.Contracts.Internal;

namespace Torverex.Devices
{
    /// <summary>
    /// The DirectX capabilities of the machine, and their changes (a lost surface).
    /// </summary>
    public interface IDirectXCapsUi
    {
        DirectXCapabilities AvailableCaps { get; }

        event EventHandler<ValueChangedEventArgs<DirectXCapabilities>> DirectXSurfaceLost;

        event EventHandler DeviceChanged;
    }
}
