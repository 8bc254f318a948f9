namespace Scripting
{
    using System;

    using Torverex.Content.Model;
    using Torverex.Content.Model.IntensityEffects;

    /// <summary>
    /// Interface for managing Decolorize1DEffect runtime objects.
    /// </summary>
    /// <remarks>
    /// This object is an 1D rendering effect and should be used in a "Sequence", "Color Preset" or "Scene". It takes any color effect and uses the white element of the RGBW render queue for intensity.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IDecolorize1DEffect : IDecolorizeEffect, IIntensity1DRenderEffect
    {
        /// <summary>
        /// Gets or sets the ColorEffect of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        RuntimeContentObject ColorEffect { get; set; }
    }
}
