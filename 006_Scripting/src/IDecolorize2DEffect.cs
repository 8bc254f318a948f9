namespace Scripting
{
    using System;

    using Torverex.Content.Model;
    using Torverex.Content.Model.IntensityEffects;

    /// <summary>
    /// Interface for managing Decolorize2DEffect runtime objects.
    /// </summary>
    /// <remarks>
    /// This object is an 2D rendering effect and should be used in a "Effect Layer","Sequence", "Color Preset" or "Scene". It takes any color effect and uses the white element of the RGBW render queue for intensity.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IDecolorize2DEffect : IDecolorizeEffect, IIntensity2DRenderEffect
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
