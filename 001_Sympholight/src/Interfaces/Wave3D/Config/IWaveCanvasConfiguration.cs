using System;
using WaveEngine.Common.Math;

namespace Sympholight.Interfaces.Wave3D.Config
{
    /// <summary>
    /// Interface for Wave3d Canvas configuration, provides well formed expanded interface.
    /// </summary>
    public interface IWaveCanvasConfiguration : IDisposable
    {
        /// <summary>
        /// Wave3d Canvas color configuration.
        /// </summary>
        IWaveColorsConfig Colors { get; }

        /// <summary>
        /// Wave3d Canvas core configuration.
        /// </summary>
        IWaveCoreConfig Core { get; }

        /// <summary>
        /// Wave3d Canvas editors configuration.
        /// </summary>
        IWaveEditorsConfig Editors { get; }

        /// <summary>
        /// Wave3d Canvas graphics configuration.
        /// </summary>
        IWaveGraphicsConfig Graphics { get; }

        /// <summary>
        /// Wave3d Canvas keys configuration.
        /// </summary>
        IWaveKeysConfig Keys { get; }

        /// <summary>
        /// Wave3d Canvas models configuration.
        /// </summary>
        IWaveModelsConfig Models { get; }

        /// <summary>
        /// Wave3d Canvas settings configuration.
        /// </summary>
        IWaveSettingsConfig Settings { get; }
    }
}
