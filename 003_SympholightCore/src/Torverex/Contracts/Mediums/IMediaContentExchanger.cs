using System;
using Torverex.Content.Model.ColorEffects;

namespace Torverex.Contracts.Mediums
{
    /// <summary>
    /// Exchanges the media of effects while the project runs; changes take effect on
    /// <see cref="Apply"/> and are undone by <see cref="Reset"/>.
    /// </summary>
    public interface IMediaContentExchanger
    {
        /// <summary>
        /// Throws when the medium does not suit the effect.
        /// </summary>
        void ExchangeMedium(Guid effectId, Guid mediaLibraryId, double? blackLevel, AspectRatioMode? aspectRatioMode);

        /// <summary>
        /// Throws when the medium does not suit the effect.
        /// </summary>
        void ExchangeVideo(Guid effectId, Guid mediaLibraryId, double? blackLevel, bool? repeat, double? frameRate, AspectRatioMode? aspectRatioMode);

        void Apply();

        void Reset();
    }
}
