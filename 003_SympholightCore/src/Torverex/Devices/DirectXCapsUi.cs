using System;
using System.IO;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.License.Contracts.Internal;

namespace Torverex.Devices
{
    /// <summary>
    /// The DirectX capabilities as the machine offers them: DirectX 11 (2D and 3D) on Windows
    /// with its runtime installed, else none. They do not change while the program runs.
    /// </summary>
    public sealed class DirectXCapsUi : IDirectXCapsUi
    {
        public DirectXCapsUi()
        {
            bool direct3D11 = Environment.OSVersion.Platform == PlatformID.Win32NT
                && File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "d3d11.dll"));
            AvailableCaps = direct3D11 ? DirectXCapabilities.Hardware2D3D : DirectXCapabilities.Unsupported;
        }

        public DirectXCapabilities AvailableCaps { get; }

        public event EventHandler<ValueChangedEventArgs<DirectXCapabilities>> DirectXSurfaceLost;

        public event EventHandler DeviceChanged;
    }
}
