using System;

namespace Sympholight.Interfaces.Wave3D.Config
{
    /// <summary>
    /// Interface for Wave3d Canvas keys configurations.
    /// </summary>
    public interface IWaveKeysConfig : IDisposable
    {
        /// <summary>
        /// Wave3d Canvas dali ballast key configuration.
        /// </summary>
        object DaliBallastKey { get; set; }

        /// <summary>
        /// Wave3d Canvas dali input key configuration.
        /// </summary>
        object DaliInputKey { get; set; }

        /// <summary>
        /// Wave3d Canvas intensity key configuration.
        /// </summary>
        object IntensityKey { get; set; }

        /// <summary>
        /// Wave3d Canvas pro photo-color key configuration.
        /// </summary>
        object ProPhotoColorKey { get; set; }

        /// <summary>
        /// Wave3d Canvas RGBW key configuration.
        /// </summary>
        object RgbwColorKey { get; set; }

        /// <summary>
        /// Wave3d Canvas Simpl trace key configuration.
        /// </summary>
        object SymplTraceKey { get; set; }
    }
}
