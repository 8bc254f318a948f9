using System;
using Torverex.Contracts.Content.Effects;

namespace Torverex.Contracts.Providers
{
    /// <summary>
    /// The content of the loaded project as it is designed: its effects and the media they use.
    /// </summary>
    public interface IDesignTimeContentProvider
    {
        IEffect[] GetEffects();

        /// <summary>
        /// The effects of one kind.
        /// </summary>
        T[] GetEffects<T>() where T : IEffect;

        /// <summary>
        /// True when a sequence of the project uses the media library item.
        /// </summary>
        bool IsInUse(Guid mediaLibraryItemId);
    }
}
