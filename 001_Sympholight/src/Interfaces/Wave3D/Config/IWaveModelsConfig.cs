using System;
using Torverex.Devices.Contracts.Internal.Configuration;
using SympholightCore.AppConfiguration;

namespace Sympholight.Interfaces.Wave3D.Config
{
    /// <summary>
    /// Interface for Wave3d Canvas Models configurations.
    /// </summary>
    public interface IWaveModelsConfig : IDisposable
    {
        /// <summary>
        /// Wave3d Canvas core lifetime manager instance.
        /// </summary>
        CoreLifetimeManager CoreLifetimeManager { get; set; }

        /// <summary>
        /// Wave3d Canvas devices manager instance.
        /// </summary>
        Torverex.Devices.Contracts.Internal.DeviceManagement.IDevicesManager DevicesManager { get; }

        /// <summary>
        /// Wave3d Canvas DirectX capabilities UI.
        /// </summary>
        Torverex.Devices.IDirectXCapsUi DirectXCapsUi { get; }
        
        /// <summary>
        /// Wave3d Canvas layout model configuration.
        /// </summary>
        Torverex.Devices.Arrangement.LayoutModel LayoutModel { get; }

        /// <summary>
        /// Wave3d Canvas model lifetime manager instance.
        /// </summary>
        ModelLifetimeManager ModelLifetimeManager { get; set; }

        /// <summary>
        /// Wave3d Canvas system model configuration.
        /// </summary>
        ISystemModel SystemModel { get; }

        /// <summary>
        /// Wave3d Canvas wire model configuration.
        /// </summary>
        Editor.AddressMapping.WireModel WireModel { get; set; }
    }
}
