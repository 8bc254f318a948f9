using System;
using Torverex.Content.Model;
using Torverex.Content.Model.ColorEffects;

namespace Scripting
{
    /// <summary>
    /// Interface for managing AspectRatioAdaptable runtime objects.
    /// </summary>
    [CLSCompliant(true)]
    public interface IAspectRatioAdaptable: IRuntimeContentObject
    {
        /// <summary>
        /// Gets or sets the ratio.
        /// </summary>
        AspectRatioMode Ratio { get; set; }
    }
}
