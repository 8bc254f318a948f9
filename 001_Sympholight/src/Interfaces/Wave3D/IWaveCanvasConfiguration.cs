using System;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.Wave3D.Config;

namespace Sympholight.Interfaces.Wave3D
{
    /// <summary>
    /// Interface for the Wave3D configuration.
    /// </summary>
    public interface IWaveCanvasConfiguration : IDisposable
    {
        /// <summary>
        /// Gets the colors configuration.
        /// </summary>
        IWaveColorsConfig Colors { get; }

        /// <summary>
        /// Gets the core configuration.
        /// </summary>
        IWaveCoreConfig Core { get; }

        /// <summary>
        /// Gets the editors like the grid and value visualizer, ...
        /// </summary>
        IWaveEditorsConfig Editors { get; }

        /// <summary>
        /// Gets graphics configuration.
        /// </summary>
        IWaveGraphicsConfig Graphics { get; }

        /// <summary>
        /// Gets the keys configuration.
        /// </summary>
        IWaveKeysConfig Keys { get; }

        /// <summary>
        /// Gets the models configuration.
        /// </summary>
        IWaveModelsConfig Models { get; }

        /// <summary>
        /// Gets the general configuration.
        /// </summary>
        IWaveSettingsConfig Settings { get; }
    }
}
