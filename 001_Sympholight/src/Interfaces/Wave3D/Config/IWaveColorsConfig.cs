using System;
using WaveEngine.Common.Graphics;

namespace Sympholight.Interfaces.Wave3D.Config
{
    /// <summary>
    /// Interface for Wave3d Canvas Colors configurations.
    /// </summary>
    public interface IWaveColorsConfig : IDisposable
    {
        /// <summary>
        /// Wave3d Canvas 'Add fixture' tool color.
        /// </summary>
        Color AddFixtureColor { get; set; }

        /// <summary>
        /// Wave3d Canvas background color.
        /// </summary>
        Color BackgroundColor { get; set; }

        /// <summary>
        /// Wave3d Canvas border color, see <see cref="Config.IWaveSettingsConfig.BorderVisible"/>.
        /// </summary>
        Color BorderColor { get; set; }

        /// <summary>
        /// Wave3d Canvas grid color, see <see cref="Config.IWaveSettingsConfig.GridVisible"/>.
        /// </summary>
        Color GridColor { get; set; }

        /// <summary>
        /// Wave3d Canvas grid highlight color, see <see cref="Config.IWaveSettingsConfig.GridVisible"/>.
        /// </summary>
        Color GridHighlightColor { get; set; }

        /// <summary>
        /// Wave3d Canvas 3d tool highlight color.
        /// </summary>
        Color SelectedColor { get; set; }

        /// <summary>
        /// Raised when <see cref="BorderColor"/> has changed.
        /// </summary>
        event EventHandler BorderColorChanged;

        /// <summary>
        /// Raised when <see cref="GridColor"/> has changed.
        /// </summary>
        event EventHandler GridColorChanged;

        /// <summary>
        /// Raised when <see cref="GridHighlightColor"/> has changed.
        /// </summary>
        event EventHandler GridHighlightColorChanged;
    }
}
