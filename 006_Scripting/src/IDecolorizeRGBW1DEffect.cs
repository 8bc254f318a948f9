namespace Scripting
{
    using System;

    using Torverex.Content.Model;
    using Torverex.Content.Model.Scene;

    /// <summary>
    /// Interface for managing DecolorizeRGBW1DEffect runtime objects.
    /// </summary>
    /// <remarks>
    /// This 1D effect takes its input from any effect (an animation or a complex set of nested 1D effects) that is rendered to the rgbw1d separation. The effect outputs only white-like (desaturated) colors to the RGB component of the channel. The white remains the same value as the input, since the degree of desaturation is based on the intensity of the white and the white is never modified by this effect.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IDecolorizeRGBW1DEffect : IDecolorizeRGBWAEffect, IIntensity1DRenderEffect
    {
        /// <summary>
        /// Gets or sets the Effect of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        RuntimeContentObject Effect { get; set; }
    }
}
