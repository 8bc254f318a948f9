using System;

namespace Sympholight.Interfaces.Wave3D.Config
{
    /// <summary>
    /// Interface for Wave3d Canvas graphics configurations.
    /// </summary>
    public interface IWaveGraphicsConfig : IDisposable
    {
        /// <summary>
        /// Wave3d Canvas clock divider.
        /// </summary>
        int ClockDivider { get; set; }

        /// <summary>
        /// Wave3d Canvas v sync enabled.
        /// </summary>
        bool Vsync { get; set; }
    }
}
