namespace Scripting
{
    using System;

    using Torverex.Content.Model;
    using Torverex.Content.Model.RgbwEffects;

    /// <summary>
    /// Interface for managing ColorToRgbw1DEffect runtime objects.
    /// </summary>
    /// <remarks>
    /// This object is an 1D rendering effect. It takes any color effect and maps it to the RGB elements of the RGBW render queue on a device. 
    /// </remarks>
    [CLSCompliant(true)]
    public interface IColorToRgbw1DEffect : IColorToRgbwEffect, IRGBW1DRenderEffect
    {
        /// <summary>
        /// Gets or sets the WhiteOffset of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        float WhiteOffset { get; set; }
    }
}
